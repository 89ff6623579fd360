namespace Paratext.Marble
{
	/// <summary>A window showing an enhanced (Marble) resource</summary>
	public interface IMarbleWindow
	{
	}
}
