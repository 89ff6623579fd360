namespace Paratext.Base
{
	/// <summary>
	/// Implemented by columns that wish to take action after initial column addition and header text setting.
	/// </summary>
	public interface ISimpleGridColumn
	{
		/// <summary>
		/// <para>Do additional setup after adding the column to the tool before column preferences read.</para>
		/// <para>Called after SetupTable method and header text set</para>
		/// </summary>
		void LateSetup();
	}
}
