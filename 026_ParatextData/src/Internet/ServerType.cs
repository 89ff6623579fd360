namespace Paratext.Data
{
	/// <summary>
	/// Which set of servers the program talks to. The staging names callers use share the value of
	/// the set they stand for.
	/// </summary>
	public enum ServerType
	{
		Production,
		QualityAssurance,
		Development,
		Test,
		Official = Production,
		SandBox = QualityAssurance,
		Experimental = Development,
		Standby = Test,
	}
}
