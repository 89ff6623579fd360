/*
 * Defines an attribute that can be applied to any code element and carries one settable flag.
 */
using System;

namespace PtxUtils.XamarinUtils;

[AttributeUsage(AttributeTargets.All)]
public class PreserveAttribute : System.Attribute
{
	/// <summary>
	/// Defaults to false unless it is set where the attribute is applied.
	/// </summary>
	public bool Conditional { get; set; }
}
