using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Paratext.Data.Archiving;
using SmartFormat;
using SmartFormat.Core.Settings;
using SmartFormat.Extensions;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Fills the templates of the DBL metadata model (SmartFormat format strings giving JSON) with metadata
	/// sources. The templates are read from the MetadataTemplates folder beside the program, one file per template
	/// (the template's name, "/" written as "_" and without "{" and "}", plus ".txt"); a format uses one as
	/// "{:template(name)}".
	/// </summary>
	public static class MetadataTemplateServices
	{
		/// <summary>A metadata source and the name of the template that turns it into DBL metadata (null for none)</summary>
		public class MetadataSourceAndReplacementTemplate
		{
			public MetadataSourceAndReplacementTemplate(JObject metadataSource, string replacementTemplate)
			{
				MetadataSource = metadataSource;
				ReplacementTemplate = replacementTemplate;
			}

			public JObject MetadataSource { get; }
			public string ReplacementTemplate { get; }
		}

		private static Dictionary<string, string> templates;

		private static Dictionary<string, string> Templates
		{
			get
			{
				if (templates == null)
				{
					var read = new Dictionary<string, string>();
					string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MetadataTemplates");
					if (Directory.Exists(folder))
						foreach (string file in Directory.GetFiles(folder, "*.txt"))
							read[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
					templates = read;
				}
				return templates;
			}
		}

		private static string FileName(string templateName)
		{
			return templateName.Replace('/', '_').Replace("{", "").Replace("}", "");
		}

		/// <summary>A formatter that knows the metadata templates</summary>
		public static SmartFormatter CreateSmartFormatter()
		{
			// The metadata XML is read as dictionaries whose attributes are "@"-prefixed keys ({@id})
			var settings = new SmartSettings();
			settings.Parser.AddCustomSelectorChars(new[] { '@' });
			SmartFormatter smart = Smart.CreateDefaultSmartFormat(settings);
			// The metadata formats name a template as "{:template(name)}" and fill it from JSON objects
			smart.AddExtensions(new NewtonsoftJsonSource());
			var templateFormatter = new TemplateFormatter { Name = "template" };
			smart.AddExtensions(templateFormatter);
			foreach (var template in Templates)
				templateFormatter.Register(template.Key, template.Value);
			return smart;
		}

		/// <summary>Formats the JSON data (read back by deserializeData from its text) with the format</summary>
		public static string SmartFormatData(JToken data, string format, Func<string, object> deserializeData,
			Func<string, string> deserializeString, SmartFormatter smart = null)
		{
			return (smart ?? CreateSmartFormatter()).Format(format, deserializeData(data.ToString()));
		}

		/// <summary>Formats the XML data (read by deserializeData, its strings by deserializeString) with the format</summary>
		public static string SmartFormatData(XElement data, string format, Func<XElement, Func<string, string>, object> deserializeData,
			Func<string, string> deserializeString, SmartFormatter smart = null)
		{
			return (smart ?? CreateSmartFormatter()).Format(format, deserializeData(data, deserializeString));
		}

		/// <summary>
		/// Each source filled into its replacement template and read as JSON; all merged in order, later ones
		/// replacing earlier. Sources that are missing or have no template give nothing.
		/// </summary>
		public static JObject ApplyRegistryReplacementTemplates(SmartFormatter smart, params MetadataSourceAndReplacementTemplate[] sources)
		{
			return JsonServices.CreateWithMergeReplacements(sources
				.Where(s => s.MetadataSource != null && !string.IsNullOrEmpty(s.ReplacementTemplate))
				.Select(s => JObject.Parse((smart ?? CreateSmartFormatter()).Format(Templates[FileName(s.ReplacementTemplate)],
					JsonServices.DeserializeData(s.MetadataSource.ToString()))))
				.ToArray());
		}

		/// <summary>English name of the country of the ISO 3166 code; codes no country has (reserved or user
		/// assigned) give the code itself</summary>
		public static string GetCountryNameIncludingReservedAndUserAssignedCodeElements(string countryIso)
		{
			try
			{
				return new RegionInfo(countryIso).EnglishName;
			}
			catch (ArgumentException)
			{
				return countryIso;
			}
		}
	}
}
