// Stand-in for the ImpromptuInterface library (not available as a package): late-bound calls on objects by
// member name and delegate coercion, handed on to the Dynamitey package (the library's own late-binding part),
// and interface proxies over dynamic objects. Written from the program's callers.
using System;
using System.Linq;
using System.Linq.Expressions;

namespace ImpromptuInterface
{
	/// <summary>Late-bound operations on objects, by member name.</summary>
	public static class Impromptu
	{
		public static bool InvokeIsEvent(object target, string name) => Dynamitey.Dynamic.InvokeIsEvent(target, name);

		public static object InvokeGet(object target, string name) => Dynamitey.Dynamic.InvokeGet(target, name);

		public static void InvokeSet(object target, string name, object value) => Dynamitey.Dynamic.InvokeSet(target, name, value);

		public static object InvokeMember(object target, string name, params object[] args) => Dynamitey.Dynamic.InvokeMember(target, name, args);

		public static void InvokeMemberAction(object target, string name, params object[] args) => Dynamitey.Dynamic.InvokeMemberAction(target, name, args);

		public static void InvokeAddAssignMember(object target, string name, object value) => Dynamitey.Dynamic.InvokeAddAssignMember(target, name, value);

		public static void InvokeSubtractAssignMember(object target, string name, object value) => Dynamitey.Dynamic.InvokeSubtractAssignMember(target, name, value);

		public static object InvokeBinaryOperator(object left, ExpressionType op, object right) => Dynamitey.Dynamic.InvokeBinaryOperator(left, op, right);

		public static void InvokeAction(object target, params object[] args) => Dynamitey.Dynamic.InvokeAction(target, args);

		public static Delegate CoerceToDelegate(object invokeableObject, Type delegateType) => (Delegate)Dynamitey.Dynamic.CoerceToDelegate(invokeableObject, delegateType);

		/// <summary>An object implementing the interfaces whose members call the dynamic object.</summary>
		public static dynamic DynamicActLike(object originalDynamic, params Type[] otherInterfaces)
		{
			return new ActLikeProxy(originalDynamic, otherInterfaces).GetTransparentProxy();
		}

		/// <summary>The object seen through interface T (and the others), its members calling the dynamic object.</summary>
		public static T ActLike<T>(this object originalDynamic, params Type[] otherInterfaces) where T : class
		{
			return (T)new ActLikeProxy(originalDynamic, new[] { typeof(T) }.Concat(otherInterfaces).ToArray()).GetTransparentProxy();
		}
	}

	/// <summary>Implemented by the objects <see cref="Impromptu.ActLike{T}"/> makes.</summary>
	public interface IActLikeProxy
	{
		/// <summary>The dynamic object the calls go to.</summary>
		dynamic Original { get; }
	}
}
