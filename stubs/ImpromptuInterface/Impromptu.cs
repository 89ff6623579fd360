// Stand-in for the ImpromptuInterface library (not available as a package): late-bound calls on objects by
// member name, delegate coercion and interface proxies over dynamic objects. Written from the program's callers.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.CSharp.RuntimeBinder;

namespace ImpromptuInterface
{
	/// <summary>Late-bound operations on objects, by member name.</summary>
	public static class Impromptu
	{
		private const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

		public static bool InvokeIsEvent(object target, string name)
		{
			return target.GetType().GetEvent(name, Members) != null;
		}

		public static object InvokeGet(object target, string name)
		{
			var type = target.GetType();
			var property = type.GetProperty(name, Members);
			if (property != null && property.CanRead)
				return property.GetValue(target, null);
			var field = type.GetField(name, Members | BindingFlags.NonPublic);
			if (field != null)
				return field.GetValue(target);
			throw new RuntimeBinderException($"'{type}' does not contain a definition for '{name}'");
		}

		public static void InvokeSet(object target, string name, object value)
		{
			var type = target.GetType();
			var property = type.GetProperty(name, Members);
			if (property != null && property.CanWrite)
			{
				property.SetValue(target, value, null);
				return;
			}
			var field = type.GetField(name, Members | BindingFlags.NonPublic);
			if (field == null)
				throw new RuntimeBinderException($"'{type}' does not contain a settable member '{name}'");
			field.SetValue(target, value);
		}

		/// <summary>Calls the method (chosen among overloads by the arguments) and returns its result.</summary>
		public static object InvokeMember(object target, string name, params object[] args)
		{
			try
			{
				return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod | Members, null, target, args);
			}
			catch (MissingMemberException e)
			{
				throw new RuntimeBinderException(e.Message, e);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				throw e.InnerException;
			}
		}

		public static void InvokeMemberAction(object target, string name, params object[] args)
		{
			InvokeMember(target, name, args);
		}

		/// <summary>Adds a handler to an event (or combines it into a delegate member).</summary>
		public static void InvokeAddAssignMember(object target, string name, object value)
		{
			var ev = target.GetType().GetEvent(name, Members);
			if (ev != null)
				ev.AddEventHandler(target, (Delegate)value);
			else
				InvokeSet(target, name, InvokeBinaryOperator(InvokeGet(target, name), ExpressionType.AddAssign, value));
		}

		public static void InvokeSubtractAssignMember(object target, string name, object value)
		{
			var ev = target.GetType().GetEvent(name, Members);
			if (ev != null)
				ev.RemoveEventHandler(target, (Delegate)value);
			else
				InvokeSet(target, name, InvokeBinaryOperator(InvokeGet(target, name), ExpressionType.SubtractAssign, value));
		}

		/// <summary>left op right for addition and subtraction (delegates are combined or removed).</summary>
		public static object InvokeBinaryOperator(object left, ExpressionType op, object right)
		{
			bool add = op == ExpressionType.Add || op == ExpressionType.AddAssign;
			bool subtract = op == ExpressionType.Subtract || op == ExpressionType.SubtractAssign;
			if (!add && !subtract)
				throw new NotSupportedException(op.ToString());
			if (left == null || left is Delegate)
				return add ? Delegate.Combine((Delegate)left, (Delegate)right) : Delegate.Remove((Delegate)left, (Delegate)right);
			return add ? (dynamic)left + (dynamic)right : (dynamic)left - (dynamic)right;
		}

		/// <summary>Calls a delegate with the arguments.</summary>
		public static object InvokeAction(object target, params object[] args)
		{
			return ((Delegate)target).DynamicInvoke(args);
		}

		/// <summary>A delegate of delegateType that calls the given delegate (its parameters passed as objects).</summary>
		public static Delegate CoerceToDelegate(object invokeableObject, Type delegateType)
		{
			var source = (Delegate)invokeableObject;
			var parameters = delegateType.GetMethod("Invoke").GetParameters()
				.Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
			var sourceParameters = source.Method.GetParameters();
			var args = parameters.Select((p, i) => (Expression)Expression.Convert(p, sourceParameters[i].ParameterType));
			return Expression.Lambda(delegateType, Expression.Invoke(Expression.Constant(source), args), parameters).Compile();
		}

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
