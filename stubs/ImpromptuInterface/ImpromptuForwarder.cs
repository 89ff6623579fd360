// Stand-in for the ImpromptuInterface library (not available as a package): a dynamic object forwarding
// member access to a target object through reflection. Written from the program's callers.
using System;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace ImpromptuInterface.Dynamic
{
	/// <summary>Forwards the dynamic operations done on it to <see cref="Target"/>.</summary>
	[Serializable]
	public class ImpromptuForwarder : DynamicObject
	{
		public ImpromptuForwarder(object target)
		{
			Target = target;
		}

		/// <summary>The object the operations go to.</summary>
		public object Target { get; }

		/// <summary>The object the operations go to (for subclasses).</summary>
		protected virtual object CallTarget => Target;

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			try
			{
				result = Impromptu.InvokeGet(CallTarget, binder.Name);
				return true;
			}
			catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
			{
				result = null;
				return false;
			}
		}

		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			try
			{
				Impromptu.InvokeSet(CallTarget, binder.Name, value);
				return true;
			}
			catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
			{
				return false;
			}
		}

		public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
		{
			try
			{
				result = Impromptu.InvokeMember(CallTarget, binder.Name, args);
				return true;
			}
			catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
			{
				result = null;
				return false;
			}
		}

		public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
		{
			var indexer = FindIndexer(indexes);
			result = indexer?.GetValue(CallTarget, indexes);
			return indexer != null;
		}

		public override bool TrySetIndex(SetIndexBinder binder, object[] indexes, object value)
		{
			var indexer = FindIndexer(indexes);
			indexer?.SetValue(CallTarget, value, indexes);
			return indexer != null;
		}

		private PropertyInfo FindIndexer(object[] indexes)
		{
			return CallTarget.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p =>
			{
				var parameters = p.GetIndexParameters();
				return parameters.Length == indexes.Length && parameters.Select((pi, i) =>
					indexes[i] == null ? !pi.ParameterType.IsValueType : pi.ParameterType.IsInstanceOfType(indexes[i])).All(ok => ok);
			});
		}
	}
}
