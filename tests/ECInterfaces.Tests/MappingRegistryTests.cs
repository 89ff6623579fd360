/*
 * Builds a small typed mapping registry by hand, writes it as XML and reads it into a fresh
 * registry, checking that rows keep their links through the named relations. A mapping and an
 * encoding each hang under a container row through its id column, and a defineMapping row names
 * the mapping and the encoding by their name values.
 */
using System.Data;
using System.IO;
using ECInterfaces;
using NUnit.Framework;

namespace ECInterfaces.Tests
{
	[TestFixture]
	public class MappingRegistryTests
	{
		[Test]
		public void RegistryWrittenAsXmlReadsBackWithItsNesting()
		{
			var registry = new mappingRegistry();
			DataRow mappings = registry.mappings.Rows.Add();
			DataRow mapping = registry.mapping.NewRow();
			mapping[registry.mapping.nameColumn] = "Greek<>Unicode";
			// Copying the container row's generated id into the mapping row is what links child to
			// parent.
			mapping[registry.mapping.mappings_IdColumn] = mappings[registry.mappings.mappings_IdColumn];
			registry.mapping.Rows.Add(mapping);
			DataRow encodings = registry.encodings.Rows.Add();
			DataRow encoding = registry.encoding.NewRow();
			encoding[registry.encoding.nameColumn] = "SIL-Greek";
			encoding[registry.encoding.encodings_IdColumn] = encodings[registry.encodings.encodings_IdColumn];
			registry.encoding.Rows.Add(encoding);
			DataRow defineMapping = registry.defineMapping.NewRow();
			defineMapping[registry.defineMapping.nameColumn] = "Greek<>Unicode";
			// name_0 holds the encoding's name, while nameColumn holds the mapping's name.
			defineMapping[registry.defineMapping.name_0Column] = "SIL-Greek";
			registry.defineMapping.Rows.Add(defineMapping);

			var xml = new StringWriter();
			registry.WriteXml(xml);
			StringAssert.Contains("<encoding name=\"SIL-Greek\">", xml.ToString());

			var read = new mappingRegistry();
			read.ReadXml(new StringReader(xml.ToString()));
			Assert.That(read.mapping.Rows.Count, Is.EqualTo(1));
			DataRow readEncoding = read.encoding.Rows[0];
			Assert.That(readEncoding[read.encoding.nameColumn], Is.EqualTo("SIL-Greek"));
			// From the read encoding, the "encoding_defineMapping" relation reaches the
			// defineMapping row and "defineMappingRef" leads on to the mapping, so both name links
			// must survive the round trip.
			DataRow[] defined = readEncoding.GetChildRows("encoding_defineMapping");
			Assert.That(defined.Length, Is.EqualTo(1));
			Assert.That(defined[0].GetParentRow("defineMappingRef")[read.mapping.nameColumn], Is.EqualTo("Greek<>Unicode"));
		}
	}
}
