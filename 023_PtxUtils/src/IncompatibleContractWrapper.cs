/*
 * Makes an object usable through an interface from a separate contract assembly when the object's
 * own members match that interface only by name, by forwarding dynamic member access through
 * ImpromptuInterface. Each property read, method call or indexer access finds the contract member
 * and a matching target member, unwraps arguments back to the target's objects, invokes the
 * target, then wraps the result as a new proxy of the contract type. Enums cross as int values,
 * and sequences of contract types are copied into lists element by element. Events are bridged by
 * DynamicEvent, and WrapObject<T> is the public entry point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ImpromptuInterface;
using ImpromptuInterface.Dynamic;
using Microsoft.CSharp.RuntimeBinder;

namespace PtxUtils
{
	[Serializable]
	public class IncompatibleContractWrapper : ImpromptuForwarder
	{
		/// <summary>
		/// Event proxies cached by name, so each read of the same event returns one DynamicEvent
		/// whose handler map survives between += and -=.
		/// </summary>
		private readonly Dictionary<string, DynamicEvent> events;
		/// <summary>
		/// The contract interface being imitated; member names are resolved against it and its base
		/// interfaces.
		/// </summary>
		private readonly Type actLikeType;
		/// <summary>
		/// Any type declared in this assembly is treated as a contract type that needs wrapping or
		/// unwrapping; nested wrappers pass the same assembly down.
		/// </summary>
		private readonly Assembly contractAssembly;

		private IncompatibleContractWrapper(object target, Type actLikeType)
			: this(target, actLikeType, actLikeType.Assembly)
		{
		}

		private IncompatibleContractWrapper(object target, Type actLikeType, Assembly contractAssembly)
			: base(target)
		{
			this.actLikeType = actLikeType;
			this.contractAssembly = contractAssembly;
			events = new Dictionary<string, DynamicEvent>();
		}

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			// Events come back as a DynamicEvent so the caller's += or -= runs its operators, and
			// the runtime then assigns the result back through TrySetMember.
			if (Impromptu.InvokeIsEvent(CallTarget, binder.Name))
			{
				DynamicEvent ev;
				if (!events.TryGetValue(binder.Name, out ev))
				{
					ev = new DynamicEvent(this, binder.Name);
					events[binder.Name] = ev;
				}
				result = ev;
			}
			else
			{
				// Only names declared on the contract are forwarded; any other name reads as null.
				PropertyInfo contractProperty = GetProperties(actLikeType).FirstOrDefault(pi => pi.Name == binder.Name);
				if (contractProperty != null)
				{
					// If the target lacks the property, the contract type's default is returned,
					// e.g. 0 for an int property.
					if (base.TryGetMember(binder, out result))
						result = Wrap(result, contractProperty.PropertyType);
					else
						result = GetDefaultValue(contractProperty.PropertyType);
				}
				else
				{
					result = null;
				}
			}
			// Success is always reported, so the dynamic binder never raises a missing-member
			// error here.
			return true;
		}

		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			// A DynamicEvent value is the result of += or -= applied to the object returned by
			// TryGetMember.
			var ev = value as DynamicEvent;
			if (ev != null)
			{
				try
				{
					if (ev.IsAdding)
						Impromptu.InvokeAddAssignMember(CallTarget, binder.Name, ev.TargetHandler);
					else
						Impromptu.InvokeSubtractAssignMember(CallTarget, binder.Name, ev.TargetHandler);
				}
				catch (RuntimeBinderException)
				{
					// If the binder rejects the add or remove form, the member is read, combined
					// with or stripped of the handler by the operator, and written back.
					dynamic existingHandler = Impromptu.InvokeGet(CallTarget, binder.Name);
					existingHandler = Impromptu.InvokeBinaryOperator(existingHandler,
						ev.IsAdding ? ExpressionType.AddAssign : ExpressionType.SubtractAssign, ev.TargetHandler);
					Impromptu.InvokeSet(CallTarget, binder.Name, existingHandler);
				}
				return true;
			}


			// The assignment only happens when the target has a property of that name; otherwise
			// it is dropped but still reported as successful.
			PropertyInfo targetProperty = GetProperties(CallTarget.GetType()).FirstOrDefault(pi => pi.Name == binder.Name);
			if (targetProperty != null)
			{
				PropertyInfo contractProperty = GetProperties(actLikeType).First(pi => pi.Name == binder.Name);
				base.TrySetMember(binder, Unwrap(value, targetProperty.PropertyType, contractProperty.PropertyType));
			}
			return true;
		}

		public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
		{
			// The contract overload is chosen from the runtime argument types; the target overload
			// is then matched on the contract's parameter types.
			MethodInfo contractMethod = GetContractMethod(binder.Name, args);
			MethodInfo[] targetMethods = GetTargetMethods(contractMethod);
			if (targetMethods.Length > 0)
			{
				MethodInfo targetMethod = targetMethods[0];

				Type[] targetSignature = targetMethod.GetParameters().Select(pi => pi.ParameterType).ToArray();
				Type[] contractSignature = contractMethod.GetParameters().Select(pi => pi.ParameterType).ToArray();
				args = Unwrap(args, targetSignature, contractSignature);

				// With one target match the call goes through the dynamic binder, and a binding
				// failure falls through to the default result below. With several matches, the
				// first is invoked by reflection with the unwrapped arguments.
				if (targetMethods.Length == 1)
				{
					if (targetMethod.ReturnType == typeof(void))
					{
						try
						{
							Impromptu.InvokeMemberAction(CallTarget, binder.Name, args);
							// A void target method yields the contract return type's default,
							// which is null when that type is also void.
							result = GetDefaultValue(contractMethod.ReturnType);
							return true;
						}
						catch (RuntimeBinderException)
						{
						}
					}
					else
					{
						try
						{
							result = Wrap(Impromptu.InvokeMember(CallTarget, binder.Name, args), contractMethod.ReturnType);
							return true;
						}
						catch (RuntimeBinderException)
						{
						}
					}
				}
				else
				{
					result = Wrap(targetMethods[0].Invoke(CallTarget, args), contractMethod.ReturnType);
					return true;
				}
			}
			result = GetDefaultValue(contractMethod.ReturnType);
			return true;
		}

		public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
		{
			// Reads use the first contract property named Item whatever its index types, while
			// TrySetIndex picks the indexer by argument types.
			PropertyInfo contractIndexer = GetProperties(actLikeType).First(pi => pi.Name == "Item");
			if (base.TryGetIndex(binder, indexes, out result))
				result = Wrap(result, contractIndexer.PropertyType);
			else
				result = GetDefaultValue(contractIndexer.PropertyType);
			return true;
		}

		public override bool TrySetIndex(SetIndexBinder binder, object[] indexes, object value)
		{
			PropertyInfo contractIndexer = GetContractIndexer(indexes);
			PropertyInfo targetIndexer;
			if (TryGetTargetIndexer(contractIndexer, out targetIndexer))
			{
				Type[] targetSignature = targetIndexer.GetIndexParameters().Select(pi => pi.ParameterType).ToArray();
				Type[] contractSignature = contractIndexer.GetIndexParameters().Select(pi => pi.ParameterType).ToArray();
				base.TrySetIndex(binder, Unwrap(indexes, targetSignature, contractSignature), Unwrap(value, targetIndexer.PropertyType, contractIndexer.PropertyType));
			}
			return true;
		}

		/// <summary>
		/// Picks the first contract method whose name, arity and runtime argument types fit; a null
		/// argument fits any parameter type that accepts null.
		/// </summary>
		private MethodInfo GetContractMethod(string name, object[] args)
		{
			return GetMethods(actLikeType).First(mi =>
				{
					ParameterInfo[] contractParameters = mi.GetParameters();
					if (mi.Name != name || contractParameters.Length != args.Length)
						return false;

					for (int i = 0; i < contractParameters.Length; i++)
					{
						Type parameterType = contractParameters[i].ParameterType;
						// Example: arguments (null, "x") fit parameters (string, object), but not
						// (int, string), because int is a value type that cannot hold null.
						if (args[i] == null
							? parameterType.IsValueType && Nullable.GetUnderlyingType(parameterType) == null
							: !parameterType.IsInstanceOfType(args[i]))
							return false;
					}

					return true;
				});
		}

		private MethodInfo[] GetTargetMethods(MethodInfo contractMethod)
		{
			ParameterInfo[] targetParameters = contractMethod.GetParameters();
			return GetMethods(CallTarget.GetType()).Where(mi =>
				{
					ParameterInfo[] methodParameters = mi.GetParameters();
					if (mi.Name != contractMethod.Name || methodParameters.Length != targetParameters.Length)
						return false;

					for (int i = 0; i < methodParameters.Length; i++)
					{
						// Two parameter types count as equal if they are the same type or merely
						// share a simple name, so same-named types from the contract and target
						// assemblies line up.
						if (methodParameters[i].ParameterType != targetParameters[i].ParameterType
						    && methodParameters[i].ParameterType.Name != targetParameters[i].ParameterType.Name)
							return false;
					}

					return true;
				}).ToArray();
		}

		private PropertyInfo GetContractIndexer(object[] args)
		{
			return GetProperties(actLikeType).First(pi =>
				{
					ParameterInfo[] contractParameters = pi.GetIndexParameters();
					if (pi.Name != "Item" || contractParameters.Length != args.Length)
						return false;

					for (int i = 0; i < contractParameters.Length; i++)
					{
						if (!contractParameters[i].ParameterType.IsInstanceOfType(args[i]))
							return false;
					}

					return true;
				});
		}

		private bool TryGetTargetIndexer(PropertyInfo contractIndexer, out PropertyInfo result)
		{
			ParameterInfo[] targetParameters = contractIndexer.GetIndexParameters();
			result = GetProperties(CallTarget.GetType()).FirstOrDefault(pi =>
				{
					ParameterInfo[] contractParameters = pi.GetIndexParameters();
					if (pi.Name != "Item" || contractParameters.Length != targetParameters.Length)
						return false;

					for (int i = 0; i < contractParameters.Length; i++)
					{
						if (contractParameters[i].ParameterType != targetParameters[i].ParameterType
						    && contractParameters[i].ParameterType.Name != targetParameters[i].ParameterType.Name)
							return false;
					}

					return true;
				});
			return result != null;
		}

		private object Wrap(object obj, Type contractType)
		{
			// Null passes through unwrapped for every contract type.
			if (obj == null)
				return null;

			if (contractType.IsEnum && contractType.Assembly == contractAssembly)
			{
				// The unboxing succeeds only if the target value's underlying type is int; the
				// number is then reinterpreted as the contract enum.
				int val = (int) obj;
				return Enum.ToObject(contractType, val);
			}

			if (contractType.Assembly == contractAssembly)
				return WrapObject(obj, contractType, contractAssembly);

			// A sequence of contract elements is copied into a List of the contract element type,
			// each item wrapped as its own proxy.
			if (IsGenericType(contractType, typeof(IEnumerable<>)))
			{
				Type genArg = contractType.GetGenericArguments()[0];
				if (genArg.Assembly == actLikeType.Assembly)
					return CreateList(obj, genArg, o => WrapObject(o, genArg, contractAssembly));
			}

			object result;
			// Checks whether the contract type is, or implements, IEnumerator<T>.
			if (TryWrapGenericInterface(obj, contractType, typeof(IEnumerator<>), out result))
				return result;

			return obj;
		}

		private bool TryWrapGenericInterface(object obj, Type contractType, Type genericType, out object result)
		{
			Type enumContractType;
			if (IsGenericType(contractType, genericType))
				enumContractType = contractType;
			else
			{
				enumContractType = contractType.GetInterfaces().FirstOrDefault(t => IsGenericType(t, genericType));
			}
			if (enumContractType == null)
			{
				result = null;
				return false;
			}

			// The enumerator is proxied only when one of its type arguments is a contract type;
			// otherwise the target object is returned as is.
			if (enumContractType.GetGenericArguments().Any(t => t.Assembly == contractAssembly))
				result = WrapObject(obj, enumContractType, contractAssembly);
			else
				result = obj;
			return true;
		}

		/// <summary>
		/// Each argument is unwrapped against the parameter types at its position, so both type
		/// arrays need at least as many entries as args.
		/// </summary>
		private object[] Unwrap(object[] args, Type[] targetTypes, Type[] contractTypes)
		{
			var newArgs = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				newArgs[i] = Unwrap(args[i], targetTypes[i], contractTypes[i]);
			}
			return newArgs;
		}

		private object Unwrap(object obj, Type targetType, Type contractType)
		{
			if (obj == null)
				return null;

			if (contractType.IsEnum && contractType.Assembly == contractAssembly)
				return Enum.ToObject(targetType, (int) obj);

			if (contractType.Assembly == contractAssembly)
				return UnwrapObject(obj);

			if (contractType.IsGenericType && contractType.GetGenericTypeDefinition() == typeof (IEnumerable<>))
			{
				Type genArg = contractType.GetGenericArguments()[0];
				if (genArg.Assembly == contractAssembly)
					return CreateList(obj, targetType.GetGenericArguments()[0], UnwrapObject);
			}

			return obj;
		}

		private static object GetDefaultValue(Type type)
		{
			// Example: int gives 0, string gives null, and void gives null rather than failing in
			// Activator.
			return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
		}

		/// <summary>
		/// Type.GetProperties on an interface omits members inherited from its base interfaces, so
		/// those are walked separately; an interface reachable by two paths yields its members
		/// twice, and the First lookups take the earliest.
		/// </summary>
		private static IEnumerable<PropertyInfo> GetProperties(Type type)
		{
			foreach (PropertyInfo ev in type.GetProperties())
				yield return ev;

			if (type.IsInterface)
			{
				foreach (Type iface in type.GetInterfaces())
				{
					foreach (PropertyInfo ev in GetProperties(iface))
						yield return ev;
				}
			}
		}

		private static IEnumerable<MethodInfo> GetMethods(Type type)
		{
			foreach (MethodInfo ev in type.GetMethods())
				yield return ev;

			if (type.IsInterface)
			{
				foreach (Type iface in type.GetInterfaces())
				{
					foreach (MethodInfo ev in GetMethods(iface))
						yield return ev;
				}
			}
		}

		private static IEnumerable<EventInfo> GetEvents(Type type)
		{
			foreach (EventInfo ev in type.GetEvents())
				yield return ev;

			if (type.IsInterface)
			{
				foreach (Type iface in type.GetInterfaces())
				{
					foreach (EventInfo ev in GetEvents(iface))
						yield return ev;
				}
			}
		}

		private class DynamicEvent
		{
			private readonly Dictionary<object, object> handlers;
			private readonly Type targetHandlerType;
			private readonly Type contractHandlerType;
			private readonly IncompatibleContractWrapper wrapper;

			public DynamicEvent(IncompatibleContractWrapper wrapper, string name)
			{
				this.wrapper = wrapper;
				// First throws if either the target or the contract has no event of this name.
				targetHandlerType = GetEvents(wrapper.CallTarget.GetType()).First(ei => ei.Name == name).EventHandlerType;
				contractHandlerType = GetEvents(wrapper.actLikeType).First(ei => ei.Name == name).EventHandlerType;
				handlers = new Dictionary<object, object>();
			}

			public bool IsAdding { get; private set; }
			public object TargetHandler { get; private set; }

			public static DynamicEvent operator +(DynamicEvent left, object right)
			{
				left.IsAdding = true;
				// The delegate handed to the target takes (sender, e); it wraps e as the
				// contract's second handler parameter type when that type comes from the contract
				// assembly, then calls the caller's handler.
				left.TargetHandler = Impromptu.CoerceToDelegate(new Action<object, object>((sender, e) =>
															{
																MethodInfo method = left.contractHandlerType.GetMethod("Invoke");
																Type contractArgType = method.GetParameters()[1].ParameterType;
																if (contractArgType.Assembly == left.wrapper.contractAssembly)
																	e = WrapObject(e, contractArgType, left.wrapper.contractAssembly);
																
																Impromptu.InvokeAction(right, sender, e);
															}), left.targetHandlerType);
				// Keyed by the caller's handler so that -= can give the target the very delegate
				// it was given on +=; adding the same handler twice replaces the stored delegate.
				left.handlers[right] = left.TargetHandler;
				return left;
			}

			public static DynamicEvent operator -(DynamicEvent left, object right)
			{
				left.IsAdding = false;
				// Removing a handler that was never added throws KeyNotFoundException from the
				// dictionary.
				left.TargetHandler = left.handlers[right];
				left.handlers.Remove(right);
				return left;
			}
		}

		private static bool IsGenericType(Type type, Type genericType)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == genericType;
		}

		public static T WrapObject<T>(object obj) where T : class
		{
			// The contract assembly is taken from T, so every contract type nested inside T's
			// members must come from that assembly to be wrapped.
			return (T)new IncompatibleContractWrapper(obj, typeof(T)).ActLike<T>();
		}

		private static object WrapObject(object obj, Type type, Assembly contractAssembly)
		{
			return Impromptu.DynamicActLike(new IncompatibleContractWrapper(obj, type, contractAssembly), type);
		}

		private static object CreateList(object obj, Type type, Func<object, object> transform)
		{
			Type listType = typeof (List<>).MakeGenericType(type);
			// Works on any IEnumerable, so lazy sequences are enumerated once here and the copy no
			// longer tracks the source.
			var list = (IList)Activator.CreateInstance(listType);
			var enumerable = (IEnumerable) obj;
			foreach (object item in enumerable)
				list.Add(transform(item));
			return list;
		}

		private static object UnwrapObject(object obj)
		{
			// Both a bare wrapper and an ActLike proxy around one give back the original target;
			// any other object is returned unchanged.
			var wrapper = obj as IncompatibleContractWrapper;
			if (wrapper != null)
				return wrapper.Target;

			var actLikeProxy = obj as IActLikeProxy;
			if (actLikeProxy != null)
			{
				wrapper = actLikeProxy.Original as IncompatibleContractWrapper;
				if (wrapper != null)
					return wrapper.Target;
			}

			return obj;
		}

		public override bool Equals(object obj)
		{
			var wrapper = obj as IncompatibleContractWrapper;
			// Two wrappers are equal when their targets are equal, so wrapping one target twice
			// yields equal wrappers with matching hash codes.
			return wrapper != null && Equals(CallTarget, wrapper.CallTarget);
		}

		public override int GetHashCode()
		{
			return CallTarget == null ? 0 : CallTarget.GetHashCode();
		}

		public override string ToString()
		{
			return CallTarget == null ? base.ToString() : CallTarget.ToString();
		}
	}
}
