// Stand-in for the ImpromptuInterface library (not available as a package): a dynamic object forwarding
// member access to a target object, handed on to the forwarder of the Dynamitey package (the library's own
// late-binding part). Written from the program's callers.
namespace ImpromptuInterface.Dynamic
{
	/// <summary>Forwards the dynamic operations done on it to its target.</summary>
	public class ImpromptuForwarder : Dynamitey.DynamicObjects.BaseForwarder
	{
		public ImpromptuForwarder(object target)
			: base(target)
		{
		}
	}
}
