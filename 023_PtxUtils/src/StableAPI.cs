/*
 * Marker attribute with no members that can be placed on classes, structs, interfaces, enums,
 * delegates, constructors, methods, properties, fields and events.
 */
using System;

namespace PtxUtils
{
	[AttributeUsage(AttributeTargets.Class |
	                AttributeTargets.Constructor |
	                AttributeTargets.Delegate |
	                AttributeTargets.Enum |
	                AttributeTargets.Event |
	                AttributeTargets.Field |
	                AttributeTargets.Interface |
	                AttributeTargets.Method |
	                AttributeTargets.Property |
	                AttributeTargets.Struct)]
	public sealed class StableAPI : Attribute
	{
	}
}
