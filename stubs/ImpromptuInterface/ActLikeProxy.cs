// Stand-in for the ImpromptuInterface library (not available as a package): the interface proxy, made with
// the framework's RealProxy, turning each interface call into the matching call on a dynamic object.
using System;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ImpromptuInterface
{
	internal sealed class ActLikeProxy : RealProxy, IRemotingTypeInfo
	{
		private readonly DynamicObject original;
		private readonly Type[] interfaces;

		public ActLikeProxy(object original, Type[] interfaces)
			: base(interfaces[0])
		{
			// Only DynamicObject instances are accepted in this stub, unlike ImpromptuInterface,
			// which lets any object act like an interface through the dynamic runtime.
			this.original = original as DynamicObject ??
				throw new ArgumentException("Only dynamic objects (DynamicObject) can act like an interface", nameof(original));
			this.interfaces = interfaces;
		}

		public string TypeName
		{
			get { return interfaces[0].FullName; }
			set { }
		}

		public bool CanCastTo(Type fromType, object o)
		{
			return fromType == typeof(IActLikeProxy) || fromType == typeof(object) ||
				interfaces.Any(i => fromType.IsAssignableFrom(i));
		}

		public override IMessage Invoke(IMessage msg)
		{
			var call = (IMethodCallMessage)msg;
			try
			{
				return new ReturnMessage(Dispatch((MethodInfo)call.MethodBase, call.Args), null, 0, call.LogicalCallContext, call);
			}
			catch (Exception e)
			{
				return new ReturnMessage(e, call);
			}
		}

		private object Dispatch(MethodInfo method, object[] args)
		{
			string name = method.Name;
			if (method.DeclaringType == typeof(IActLikeProxy))
				return original;
			if (method.DeclaringType == typeof(object))
				return method.Invoke(original, args);
			if (method.IsSpecialName && name.StartsWith("get_", StringComparison.Ordinal))
			{
				object result;
				if (args.Length == 0)
					original.TryGetMember(new GetBinder(name.Substring(4)), out result);
				else
					original.TryGetIndex(new IndexGetBinder(args.Length), args, out result);
				return result;
			}
			if (method.IsSpecialName && name.StartsWith("set_", StringComparison.Ordinal))
			{
				if (args.Length == 1)
					original.TrySetMember(new SetBinder(name.Substring(4)), args[0]);
				else
					original.TrySetIndex(new IndexSetBinder(args.Length - 1), args.Take(args.Length - 1).ToArray(), args[args.Length - 1]);
				return null;
			}
			bool adding = name.StartsWith("add_", StringComparison.Ordinal);
			if (method.IsSpecialName && (adding || name.StartsWith("remove_", StringComparison.Ordinal)))
			{
				// As "proxy.Event += handler" does with a dynamic object: get the event, apply + or -, set it back.
				string eventName = name.Substring(adding ? 4 : 7);
				original.TryGetMember(new GetBinder(eventName), out object ev);
				var op = ev.GetType().GetMethod(adding ? "op_Addition" : "op_Subtraction", BindingFlags.Public | BindingFlags.Static);
				original.TrySetMember(new SetBinder(eventName), op.Invoke(null, new[] { ev, args[0] }));
				return null;
			}
			// The results of the Try calls are ignored here. A member the object does not handle
			// gives null, or does nothing, unlike ImpromptuInterface, whose dynamic calls throw a
			// RuntimeBinderException.
			original.TryInvokeMember(new InvokeBinder(name, args.Length), args, out object value);
			return value;
		}

		private sealed class GetBinder : GetMemberBinder
		{
			public GetBinder(string name) : base(name, false) { }

			public override DynamicMetaObject FallbackGetMember(DynamicMetaObject target, DynamicMetaObject errorSuggestion) => throw new NotSupportedException();
		}

		private sealed class SetBinder : SetMemberBinder
		{
			public SetBinder(string name) : base(name, false) { }

			public override DynamicMetaObject FallbackSetMember(DynamicMetaObject target, DynamicMetaObject value, DynamicMetaObject errorSuggestion) => throw new NotSupportedException();
		}

		private sealed class InvokeBinder : InvokeMemberBinder
		{
			public InvokeBinder(string name, int argCount) : base(name, false, new CallInfo(argCount)) { }

			public override DynamicMetaObject FallbackInvokeMember(DynamicMetaObject target, DynamicMetaObject[] args, DynamicMetaObject errorSuggestion) => throw new NotSupportedException();

			public override DynamicMetaObject FallbackInvoke(DynamicMetaObject target, DynamicMetaObject[] args, DynamicMetaObject errorSuggestion) => throw new NotSupportedException();
		}

		private sealed class IndexGetBinder : GetIndexBinder
		{
			public IndexGetBinder(int argCount) : base(new CallInfo(argCount)) { }

			public override DynamicMetaObject FallbackGetIndex(DynamicMetaObject target, DynamicMetaObject[] indexes, DynamicMetaObject errorSuggestion) => throw new NotSupportedException();
		}

		private sealed class IndexSetBinder : SetIndexBinder
		{
			public IndexSetBinder(int argCount) : base(new CallInfo(argCount)) { }

			public override DynamicMetaObject FallbackSetIndex(DynamicMetaObject target, DynamicMetaObject[] indexes, DynamicMetaObject value, DynamicMetaObject errorSuggestion) => throw new NotSupportedException();
		}
	}
}
