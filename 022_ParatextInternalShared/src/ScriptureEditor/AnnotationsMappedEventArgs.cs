/*
 * Carries a map from string keys to Annotation objects as an event's payload; the dictionary
 * reference is stored as passed.
 */
using System;
using System.Collections.Generic;

namespace Paratext.InternalShared.ScriptureEditor
{
	public class AnnotationsMappedEventArgs : EventArgs
	{
		public AnnotationsMappedEventArgs(Dictionary<string, Annotation> annotationMap)
		{
			AnnotationMap = annotationMap;
		}

		public Dictionary<string, Annotation> AnnotationMap { get; private set; }
	}
}
