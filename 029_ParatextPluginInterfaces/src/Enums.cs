namespace Paratext.PluginInterfaces
{
	public enum SeverityLevel
	{
		Comment,
		Warning,
		Error
	}

	/// <summary>Kinds of project data a plug-in may ask permission to change</summary>
	public enum DataType
	{
		Spelling,
		Renderings,
		BiblicalTerms,
		Passages,
		Progress
	}

	public enum BookNameType
	{
		Standard,
		Long,
		Custom
	}

	public enum BiblicalTermListType
	{
		Major,
		All
	}

	public enum OpenWindowBehavior
	{
		UseExisting,
		ForceNew,
		QuickReference
	}

	/// <summary>The source language texts</summary>
	public enum SLTProject
	{
		HebGrk,
		LXXGrk,
		Syriac
	}

	public enum NormalizationType
	{
		Form_C,
		Form_D,
		Form_Unspecified
	}

	public enum NewProjectType
	{
		XmlResource,
		XmlDictionary
	}
}
