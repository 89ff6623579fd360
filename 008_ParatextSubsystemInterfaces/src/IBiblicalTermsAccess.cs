namespace Paratext.SubsystemInterfaces
{
	/// <summary>The Biblical Terms tool's windows, for parts that can't reference it</summary>
	public interface IBiblicalTermsAccess
	{
		IBiblicalTermsRenderingsWindow CreateRenderingsWindow();
	}
}
