/*
 * Converts a project's stored checking denials from two old files, one named after the project and
 * the shared Denials.xml, into a single ErrorDenials.xml whose entries carry a message-category
 * key instead of the message text. Migrate loads and merges both files, then matches each old
 * ErrorMessageDenial's message against a table of known texts and translations and rewrites it as
 * a flat Denial element. CreateMessageMappingData turns CheckingMessageInfo rows into
 * MessageMappingHelper patterns built by CreateMessageRegex. Unparseable or repeated entries are
 * dropped, and the source files are deleted only after the new file is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Migration
{
	/// <summary>
	/// This migration combines the per-project and master denials files as well as converts the
	/// message memory denials to the user-selectable category-of-denial approach
	/// </summary>
	public sealed class MigrateMessageDenials : PTMigrationStepBase
	{
		#region Overrides of PTMigrationStepBase
		/// <summary>
		/// Runs the whole conversion for one project in a fixed order: load and merge the old
		/// files, build the pattern table, convert each entry into a copy of the document, save the
		/// result, then delete the sources. The deletes come last on purpose. If the save throws,
		/// the method never reaches them, and both old files stay on disk. A project with neither
		/// old file returns before the table is built, so it costs nothing and writes nothing.
		/// </summary>
		protected override void Migrate(ScrText scrText)
		{
			// The file named after the project and the shared Denials.xml are both read. When both
			// exist, the entries of the shared file are added to those of the first one.
			string pinsetDenialsFilePath = $@"Denials{scrText.Name}.xml";
			// TryLoadDocument returns null when the file cannot be loaded, so a missing first file
			// leaves the shared file to be converted alone.
			XDocument origDenialsXDoc = TryLoadDocument(scrText, pinsetDenialsFilePath);
			// The shared file is loaded whether or not the project-named file exists. Both
			// documents stay in memory until the merge on the next lines.
			XDocument sharedDenialsXDoc = TryLoadDocument(scrText, @"Denials.xml");
			// When the project-named file is missing, the shared document becomes the base
			// unchanged. Otherwise, the shared root's child elements still belong to the shared
			// root, so Add appends copies of them after the project file's own children. As a
			// result, the loop below meets the project file's entries first.
			if (origDenialsXDoc == null)
				origDenialsXDoc = sharedDenialsXDoc;
			else if (sharedDenialsXDoc != null)
				origDenialsXDoc.Root.Add(sharedDenialsXDoc.Root.Elements());
			// Reached as null only when neither file could be loaded. In that case nothing is
			// saved and neither file is deleted.
			if (origDenialsXDoc == null)
				return;

			// The list is rebuilt on every call and compiles one regular expression per non-empty
			// string in the table, so this cost is paid once per migrated project. Its order
			// follows the table rows and the strings within each row. That order decides which
			// category wins when more than one pattern matches the same message.
			List<MessageMappingHelper> mappingData = CreateMessageMappingData();

			// The XDocument copy constructor builds a separate tree. The renames, removals and
			// additions below therefore change only this copy, while origDenialsXDoc, which may be
			// the shared document itself, keeps its content. The declaration is replaced with
			// version "1", utf-8 encoding and no standalone setting for the saved file.
			var newDenialsXDoc = new XDocument(origDenialsXDoc)
			{
				Declaration = new XDeclaration("1", "utf-8", null),
			};

			// Holds one key per converted entry, built from category, reference and selected text.
			// An entry whose key is already present is dropped instead of converted, which also
			// prevents the same attribute from being added twice.
			var seenDenials = new HashSet<string>();
			// Collects every entry that is not converted, whether it lacked data, had an
			// unparseable reference or repeated an earlier key. None of these entries is copied to
			// the new root.
			var extraDenials = new List<XElement>();
			// The XPath is absolute, so it starts at the document node. Only ErrorMessageDenial
			// elements under Denials children of a root named ErrorMessageDenialsList are visited,
			// including those appended from the shared file. Elements that the loop adds directly
			// to the root lie outside this path, so they are never visited a second time.
			foreach (XElement denialElement in newDenialsXDoc.Root.XPathSelectElements(@"/ErrorMessageDenialsList/Denials/ErrorMessageDenial"))
			{
				// Element returns the first child with the given name, or null when there is none.
				// Each of these three lookups may therefore be null and is checked before it is
				// used.
				var verseRefElement = denialElement.Element(@"VerseRef");
				// SelectedText is optional. A missing element only leaves out the text attribute
				// and contributes nothing to the duplicate key.
				var selectedTextElement = denialElement.Element(@"SelectedText");
				// The text of this element is what gets matched against the mapping table. An
				// entry without it cannot be given a category, so it is dropped on the next lines.
				var messageElement = denialElement.Element(@"Message");

				// An entry is converted only if it has a VerseRef element, has a Message element,
				// and the reference text passes VerseRef.IsParseable. For example, an empty
				// VerseRef element, or one holding text that is not a reference, sends the entry
				// to the dropped list.
				if (verseRefElement == null || messageElement == null || !VerseRef.IsParseable(verseRefElement.Value))
				{
					// A dropped entry stays inside its old Denials container and is never copied
					// to the root. That container is removed after the loop, so the entry does not
					// reach the saved file.
					extraDenials.Add(denialElement);		// toss it
					// Skips the rest of the loop body, so no attributes are added to an entry that
					// lacks a reference or a message.
					continue;
				}

				// List.Find returns the first helper whose pattern occurs anywhere in the message,
				// because the patterns are not anchored. This makes table order significant. For
				// "Invalid or unknown character diacritic combination", the shorter "Invalid or
				// unknown character" pattern would also match, but the combination rows come
				// earlier, so Char_CharComboInvalid is chosen. A message that matches no pattern
				// yields null.
				var mappedMessage = mappingData.Find(mmh => mmh.Regex.IsMatch(messageElement.Value));

				// The matched category's name becomes the key. When nothing matched, the key falls
				// back to the name of MessageId.UnknownUseMsgText, and the raw message is kept in
				// a message attribute further down.
				string denialKey = mappedMessage?.ErrorType.ToString() ?? MessageId.UnknownUseMsgText.ToString();
				// Null when the entry had no SelectedText element. In that case the text attribute
				// is omitted and the duplicate key contains only category and reference.
				string denialText = selectedTextElement?.Value;

				// The parts are joined without separators, and a null text adds nothing. For key
				// CV_VerseEmpty, reference "GEN 1:3" and no selected text, the string is
				// "CV_VerseEmptyGEN 1:3"; with text "abc" it becomes "CV_VerseEmptyGEN 1:3abc". An
				// empty SelectedText element and a missing one give the same string.
				string fullDenialString = denialKey + verseRefElement.Value + denialText;
				// The shared file's entries were appended after the project file's own entries.
				// When a denial appears in both, the project file's copy is therefore the one
				// converted, and the later copy is dropped here.
				if (seenDenials.Contains(fullDenialString))
				{
					// It is a somewhat rare situation that the same denial gets recorded both in denials.xml
					// and in pin_denials.xml once migrated since they are different Checkers. Such cases show up
					// as our attempt to add an attribute with the same name thus causing a crash. This check is
					// here to avoid that crash and low priority removal to extraDenials.
					extraDenials.Add(denialElement);
					continue;
				}
				// Only entries that pass every check are recorded. Entries dropped for missing
				// data never reach this line, so they cannot block a later valid entry that has
				// the same key.
				seenDenials.Add(fullDenialString);

				// The element is renamed and given its attributes in place, before it is appended
				// to the root. The copy made by that append therefore already has the new name and
				// attributes.
				denialElement.Name = @"Denial";
				// The reference is stored exactly as written in the old file. It was only checked
				// with IsParseable, not parsed and rewritten.
				denialElement.AddAttribute(@"ref", verseRefElement.Value);
				// Holds either the matched category's name or the UnknownUseMsgText fallback
				// chosen above. Together with ref and text, it is what identifies the denial in
				// the new file.
				denialElement.AddAttribute(@"key", denialKey);
				if (!string.IsNullOrEmpty(denialText))
					denialElement.AddAttribute(@"text", denialText);

				// If we couldn't determine what key the error message resulted from, let's try to combine the error key in
				// with the verse reference and the selected text to make a better (more unique) error-segment for matching.
				if (mappedMessage == null)
					denialElement.AddAttribute(@"message", messageElement.Value);

				// Need to remove from the live tree before we re-add to the new tree
				selectedTextElement?.Remove();
				// Together with SelectedText just above, the data children are detached, so the
				// copy appended to the root keeps only the new attributes. Any other child
				// elements the old entry had are carried along unchanged.
				messageElement.Remove();
				// Its value has already been copied into the ref attribute and the duplicate key,
				// so removing the element loses nothing.
				verseRefElement.Remove();
				// denialElement still has its old Denials parent, so XContainer.Add appends a copy
				// to the root rather than moving the element. The original stays in its container
				// and is discarded with that container after the loop.
				newDenialsXDoc.Root.Add(denialElement);
			}

			// Remove outer Denials elements (since their parent list is gone)
			newDenialsXDoc.Root.Elements(@"Denials").Remove();
			// Once the old containers are gone, the root holds the converted Denial elements and
			// any other children it had. Renaming the root gives the saved file a Denials root
			// element in place of the old list name.
			newDenialsXDoc.Root.Name = "Denials";

			// Remove needs a parent. Each dropped entry still has its old Denials element as its
			// parent, even though that container has already been taken off the root, so this call
			// detaches it from that container.
			foreach (var element in extraDenials)
				element.Remove();

			// The converted document is written as ErrorDenials.xml before either source file is
			// deleted. If this call throws, the deletes below are never reached.
			MigrationHelper.Save(newDenialsXDoc, scrText, @"ErrorDenials.xml");
			// The project-named file is deleted once its entries have been carried over into the
			// new file.
			if (scrText.FileManager.Exists(pinsetDenialsFilePath))
				scrText.FileManager.Delete(pinsetDenialsFilePath);

			// The shared file is deleted last, again only after checking that it exists, so a
			// project that never had one causes no delete call.
			if (scrText.FileManager.Exists(@"Denials.xml"))
				scrText.FileManager.Delete(@"Denials.xml");
		}

		/// <summary>
		/// Supplies the step's description through Localizer.Str, under the id
		/// MigrateMessageDenials_1, with the English wording passed alongside the id.
		/// </summary>
		protected override string LocalizedDescription =>
			Localizer.Str("MigrateMessageDenials_1", "Migrating message denials");

		/// <summary>
		/// When message denials were changed from message IDs in our checker system to strings
		/// referring to message IDs (the mappings being used here) a backward-incompatible change
		/// was made. This migration requires the following change.
		/// </summary>
		public override Version RequiredParatextDataVersion => new Version(8, 0, 52, 44);
		#endregion

		#region Helper classes and methods (used only here - no place else does this conversion)

		/// <summary>
		/// Builds the list of patterns used to recognize old denial messages. Each table row pairs
		/// a MessageId with one message text and its translations. Every non-empty string of every
		/// row becomes a MessageMappingHelper, in table order, so earlier rows win when Find in
		/// Migrate meets several matching patterns.
		/// </summary>
		private static List<MessageMappingHelper> CreateMessageMappingData()
		{
			// A MessageId may appear in several rows with different wordings, so each wording maps
			// to the same key. For example, CV_VerseNumMissing appears with "Verse number
			// missing", "Missing verse number", "Verse(s) missing", "Verse missing" and "Verses
			// missing". Only the text of each string is used, not its position in the row.
			// Placeholders such as {0} match any text, while backslashes, parentheses, brackets
			// and dots are matched literally.
			var messageDenialMigrationData = new List<CheckingMessageInfo>
			{
				// Missing verse:
				new CheckingMessageInfo(MessageId.CV_VerseNumMissing,
					@"Verse number missing",
					@"",
					@"",
					@"Numéro de verset manquant",
					@"Número de versículo faltando",
					@"Отсутствует номер стиха",
					@"找不到节码",
					@"找不到節碼",
					"Nomor ayat tidak ada"),

				new CheckingMessageInfo(MessageId.CV_VerseNumMissing,
					@"Missing verse number",
					@"",
					@"",
					@"Nombre de verset manquant",
					@"Número de versículo faltando",
					@"Отсутствует номер стиха",
					@"找不到节码",
					@"找不到節碼",
					"Nomor ayat tidak ada"),

				new CheckingMessageInfo(MessageId.CV_VerseNumMissing,
					@"Verse(s) missing",
					@"",
					@"",
					@"Verset(s) manquant(s)",
					@"Versículo(s) faltando",
					@"Отсутствуют стихи",
					@"找不到经节",
					@"找不到經節",
					"Ayat tidak ada"),

				// Invalid/unknown character

				new CheckingMessageInfo(MessageId.Char_CharComboInvalid,
					@"Invalid or unknown character diacritic combination",
					@"",
					@"Ungültige oder Unbekannte Kombination von Buchstabe und diakritischem Zeichen",
					@"Combinaison non valide ou inconnue de caractère et diacritique",
					@"Combinação de caractere e diacrítico inválida ou desconhecida",
					@"Неверная или неопределенная диакритика",
					@"无效或未知字符的读音符号组合",
					@"無效或未知字符的讀音符號組合",
					"Invalid or unknown character diacritic combination"),

				new CheckingMessageInfo(MessageId.Char_CharComboInvalid,
					@"Invalid or unknown character diacritic combination: {0}",
					@"Combinación diacrítica de carácter no válida o desconocida : {0}",
					@"",
					@"Combinaison de caractère et diacritique non valide ou inconnue : {0}",
					@"Combinação de diacrítico e caractere inválida ou desconhecida: {0}",
					@"",
					@"无效或未知的字符标调符号组合：{0}",
					@"無效或未知的字符標調符號組合：{0}",
					"Kombinasi karakter diakritik tidak dikenal atau tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Char_CharacterInvalid,
					@"Invalid or unknown character",
					@"",
					@"Ungültiges oder Unbekanntes Zeichen",
					@"Caractère non valide ou inconnu",
					@"Caractere inválido ou desconhecido",
					@"Неверный или неопределенный символ",
					@"无效或未知的字符",
					@"無效或未知的字符",
					@"Huruf yang tidak sah atau tidak kenal"),

				new CheckingMessageInfo(MessageId.Char_CharacterInvalid,
					@"Invalid or unknown character: {0}",
					@"Carácter no válido o desconocido: {0}",
					@"",
					@"Caractère non valide ou inconnu : {0}",
					@"Caractere inválido ou desconhecido: {0}",
					@"",
					@"无效或未知的字符：{0}",
					@"無效或未知的字符：{0}",
					@"Karakter tidak dikenal atau tidak valid: {0}"),

				// Verse issues

				new CheckingMessageInfo(MessageId.CV_ChapterNumBlank,
					@"Chapter number blank",
					@"Número de capítulo está en blanco",
					@"",
					@"Numéro de chapitre vide",
					@"Número de capítulo faltando",
					@"",
					@"空白章码",
					@"空白章碼",
					"Nomor pasal kosong"),

				new CheckingMessageInfo(MessageId.CV_VerseSegmentDuplicate,
					@"Duplicated verse segment",
					@"Segmento del versículo duplicado",
					@"Verssegment doppelt",
					@"Segment de verset dupliqué",
					@"Segmento de versículo duplicado",
					@"Повтор части стиха",
					@"重复的节区段",
					@"重複的節區段",
					@"Segmen ayat yang diduplikasi"),

				new CheckingMessageInfo(MessageId.CV_VerseDuplicated,
					@"Duplicated verse",
					@"Versículo duplicado",
					@"Vers doppelt",
					@"Verset dupliqué",
					@"Versículo duplicado",
					@"Повтор номера стиха",
					@"重复的经节",
					@"重複的經節",
					@"Ayat yang diduplikasi"),

				new CheckingMessageInfo(MessageId.CV_VerseEmpty,
					@"Empty verse",
					@"Versículo vacío",
					@"Leerer Vers",
					@"Verset vide",
					@"Versículo vazio",
					@"Пустой стих",
					@"没有内容的经节",
					@"沒有內容的經節",
					"Ayat kosong"),

				new CheckingMessageInfo(MessageId.CV_VerseEmpty,
					@"Empty verses",
					@"Versículos vacíos",
					@"Leere Verse",
					@"Versets vides",
					@"Versículos vazios",
					@"Пустой стих",
					@"没有内容的经节",
					@"沒有內容的經節",
					@"Ayat-ayat kosong"),

				// Missing or extra verses

				new CheckingMessageInfo(MessageId.CV_ExtraChapter,
					@"Extra chapter present OR project Versification is wrong",
					@"Hay un capítulo extra presente o la versificación del proyecto es incorrecta",
					@"Zusätzliche Kapitel vorhanden ODER Projekt-Versifizierung ist falsch",
					@"Chapitre supplémentaire OU versification incorrecte",
					@"Capítulo a mais OR versificação do projeto está incorreta",
					@"В книге есть лишняя глава ИЛИ версификация в проекте неверна",
					@"存在附加的章 或 项目分节设定错误",
					@"存在附加的章 或 計劃分節設定錯誤",
					@"Terdapat pasal ekstra ATAU Penomoran ayat proyek keliru"),

				new CheckingMessageInfo(MessageId.CV_ExtraVerses,
					@"Extra verse(s) at end of chapter",
					@"Versículo(s) extra(s) al final del capítulo",
					@"Zusätzliche(r) Vers(e) am Ende des Kapitels",
					@"Verset(s) supplémentaire(s) à la fin du chapitre",
					@"Versículo(s) a mais ao final do capítulo",
					@"Лишние стихи в конце главы",
					@"额外的经节在章末",
					@"額外的經節在章末",
					@"Ada Tambahan ayat di akhir pasal"),

				new CheckingMessageInfo(MessageId.CV_ChapterNumInvalid,
					@"Invalid chapter number",
					@"Número de capítulo no válido",
					@"Ungültige Kapitelnummer",
					@"Numéro de chapitre non valide",
					@"Número de capítulo inválido",
					@"Неверный номер главы",
					@"无效章码",
					@"無效章碼",
					@"Nomor pasal tidak valid"),

				new CheckingMessageInfo(MessageId.CV_VerseNumInvalid,
					@"Invalid verse number",
					@"Número del versículo no válido",
					@"Ungültige Versnummer",
					@"Numéro de verset non valide",
					@"Número de versículo inválido",
					@"Неверный номер стиха",
					@"无效节码",
					@"無效節碼",
					@"Nomor ayat tidak valid"),

				new CheckingMessageInfo(MessageId.CV_VerseFoundWithoutSegment,
					@"Verse found without expected segment",
					@"Versículo encontrado sin segmento esperado",
					@"Vers ohne erwartetes Segment gefunden",
					@"Verset trouvé sans segment attendu",
					@"Versículo encontrado sem o segmento esperado",
					@"В стихе нет ожидаемого сегмента",
					@"找到经节但没有预期的区段",
					@"找到經節但沒有預期的區段",
					@"Verse found without expected segment"),

				new CheckingMessageInfo(MessageId.CV_VerseNumMissing,
					@"Verse missing",
					@"Versículo desaparecido",
					@"Vers fehlt",
					@"Verset manquant",
					@"Versículo faltando",
					@"Нет стиха",
					@"经节缺失",
					@"經節遺漏",
					@"Ayat tidak ada"),

				new CheckingMessageInfo(MessageId.CV_VerseNumMissing,
					@"Verses missing",
					@"Versículos desaparecidos",
					@"Verse fehlen",
					@"Versets manquants",
					@"Versículos faltando",
					@"Отсутствуют стихи",
					@"经节缺失",
					@"經節遺漏",
					@"Ayat tidak ditemukan"),

				// Misc verse problems

				new CheckingMessageInfo(MessageId.CV_VerseNumInHeading,
					@"Verse number in heading",
					@"Número de versículo se encuentra en el encabezado de la sección",
					@"Versnummer in Überschrift",
					@"Numéro de verset dans l'en-tête",
					@"Número de versículo no título",
					@"Номер стиха в заглавии",
					@"标题上的节码",
					@"標題上的節碼",
					@"Nomor Ayat pada bagian atas"),

				new CheckingMessageInfo(MessageId.CV_VerseOutOfOrder,
					@"Verse out of order",
					@"Versículo está fuera de orden",
					@"Vers außerhalb der Reihenfolge",
					@"Verset déclassé",
					@"Versículo fora de ordem",
					@"Стих стоит не на своем месте",
					@"经节不顺序",
					@"經節沒按順序",
					@"Ayat tidak pada tempatnya"),

				new CheckingMessageInfo(MessageId.CV_VerseUnexpected,
					@"Verse present but unexpected",
					@"Versículo está presente pero inesperado",
					@"Vers vorhanden, aber unerwartet",
					@"Verset présent mais inattendu",
					@"Versículo presente inesperado",
					@"Стих есть, но стоит не на своем месте",
					@"经节存在但却是未预期的",
					@"經節存在但卻是未預期的",
					@"Ayat ditemmukan tetapi tidak diharapkan"),

				new CheckingMessageInfo(MessageId.CV_VerseSegOutOfOrder,
					@"Verse segment out of order",
					@"Segmento del versículo fuera de orden",
					@"Verssegment außerhalb der Reihenfolge",
					@"Segment de verset déclassé",
					@"Seguimento de versículo fora de ordem",
					@"Сегмент стиха стоит не на своем месте",
					@"节区段不顺序",
					@"節區段沒按順序",
					@"Verse segment out of order"),

				new CheckingMessageInfo(MessageId.CV_VerseSegUnknown,
					@"Unknown verse segment",
					@"Segmento del versículo desconocido",
					@"Unbekanntes Verssegment",
					@"Segment de verset inconnu",
					@"Segmento de versículo desconhecido",
					@"Неопределенный сегмент стиха",
					@"未知的节区段",
					@"未知的節區段",
					@"Segmen ayat yang tidak dikenal"),

				new CheckingMessageInfo(MessageId.CV_VersificationHasNoVerses,
					@"Versification doesn't define any verses for book",
					@"Versificación no define ningún versículo para el libro",
					@"Versifizierung definiert keine Verse für dieses Buch.",
					@"La versification ne définit aucun verset pour ce livre",
					@"A versificação não define nenhum versículo para o livro",
					@"В версификации нет стихов для данной книги",
					@"分节设定没有为书卷指定任何经节",
					@"分節設定沒有為書卷指定任何經節",
					@"Penomoran ayat tidak menentukan ayat apa pun untuk kitab"),

				// Misc

				new CheckingMessageInfo(MessageId.Ref_FigureInvalid,
					@"Unable to check reference in invalid figure",
					@"No se pudo verificar una referencia en una figura no válida",
					@"",
					@"Impossible de vérifier la référence dans un champ d'image non valide",
					@"Não foi possível verificar referência em figura inválida",
					@"",
					@"无法在无效的图表中检查经文参照",
					@"無法在無效的圖表中檢查經文參照",
					"Tidak dapat memeriksa referensi di gambar yang tidak vallid."),

				new CheckingMessageInfo(MessageId.Mark_IdMissing,
					@"Missing \id marker",
					@"Falta marcador \id",
					@"Fehlende \id-Auszeichnungen",
					@"Marqueur \id manquant",
					@"Marcador \id faltando",
					@"Отсутствует \id маркер",
					@"找不到 \id 格式码",
					@"找不到 \id 格式碼",
					@"Kehilangan Markah \id"),

				new CheckingMessageInfo(MessageId.Mark_SpaceBeforeMarkerMissing,
					@"Missing spaces before markers. Go to chapter and do 'File &gt; Save All' to add spaces.",
					@"Faltan espacios antes de marcadores. Ir al capítulo y haga 'Archivo &gt; Guardar todo' para agregar espacios.",
					@"Fehlende Leerzeichen vor Auszeichnungen. Gehen Sie zum Kapitel und führen Sie ""Datei &gt; Alle speichern"" aus um Leerzeichen hinzuzufügen.",
					@"Espaces manquants devant des marqueurs. Atteindre le chapitre et effectuer « Fichier &gt; Enregistrer tout » pour ajouter les espaces.",
					@"Espaços antes de marcadores faltando. Vá para o capítulo e use o menu 'Arquivo &gt; Salvar tudo' para adicionar os espaços.",
					@"Отсутствуют пробелы перед маркерами: перейдите к Файл &gt; Сохранить все, чтобы добавить пробелы.",
					@"格式码之前没有空格。转到章并执行 ""文件 ＞ 保存全部""来添加空格。",
					@"格式碼之前沒有空格。轉到章並執行 ""檔案 ＞ 儲存全部""來添加空格。",
					@"Kehilangan spasi sebelum markah-markah. Pergi ke pasal terkait dan lakukan 'File &gt; Simpan Semua' untuk menambah spasi."),

				new CheckingMessageInfo(MessageId.Mark_SpaceBeforeMarkerMissing,
					@"Missing spaces before markers. Click 'Tools &gt; Advanced &gt; Standardize Whitespace' to add spaces.",
					@"Faltan espacios antes marcadores. Haga clic en 'Herramientas &gt; Avanzado &gt; Normalizar espacios en blanco' para agregar espacios.",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Mark_CharOutsidePara,
					@"Character marker without a paragraph marker",
					@"",
					@"",
					@"Marqueur de caractère sans marqueur de paragraphe",
					@"Marcador de caractere sem marcador de parágrafo",
					@"",
					@"有字符格式码但没有段落格式码",
					@"有字符格式碼但沒有段落格式碼",
					@"Character marker without a paragraph marker"),

				new CheckingMessageInfo(MessageId.Mark_CharOutsidePara,
					@"Character marker without a paragraph marker: {0}",
					@"Marcador de caracteres sin un marcador de párrafo: {0}",
					@"Schriftauszeichnung ohne Absatzauszeichnung: {0}",
					@"Marqueur de caractère sans marqueur de paragraphe : {0}",
					@"Marcador de caractere sem marcador de parágrafo:",
					@"Маркер символов без маркера абзаца: {0}",
					@"字符格式码没有段落格式码：{0}",
					@"字符格式碼沒有段落格式碼：{0}",
					@"Markah karakter tanpa markah paragraf: {0}"),

				new CheckingMessageInfo(MessageId.Mark_CharStyleNotClosed,
					@"Character style \{0} not closed",
					@"",
					@"",
					@"Style de caractère \{0} non terminé",
					@"Estilo de caractere \{0} não fechado",
					@"",
					@"字符样式 \{0} 不完整",
					@"字符樣式 \{0} 不完整",
					@"Character style \{0} not closed"),

				new CheckingMessageInfo(MessageId.Mark_CharStyleNotClosed,
					@"Character style not closed: {0}",
					@"Estilo de carácter no cerrado: {0}",
					@"Schriftauszeichnung nicht geschlossen: {0}",
					@"Style de caractère non fermé : {0}",
					@"Estilo de caractere sem fechamento: {0}",
					@"Символьный стиль не закрыт: {0}",
					@"字符样式未关闭：{0}",
					@"字符樣式未關閉：{0}",
					@"Gaya karakter tidak ditutup: {0}"),


				new CheckingMessageInfo(MessageId.Mark_EmptyMarker,
					@"Empty marker: {0}",
					@"Marcador vacío: {0}",
					@"Leere Asuzeichnungen: {0}",
					@"Marqueur vide : {0}",
					@"Marcador vazio: {0}",
					@"Пустой маркер: {0}",
					@"空的格式码：{0}",
					@"空的格式碼：{0}",
					@"Markah kosong: {0}"),

				new CheckingMessageInfo(MessageId.Ref_EndMarkerUnmatched,
					@"End marker does not have matching start marker",
					@"",
					@"",
					@"Marqueur de fin sans marqueur de début",
					@"Marcador de fim não possui um marcador inicial combinado",
					@"Для конечного маркера нет начального",
					@"结束格式码没有匹配的开始格式码",
					@"結束格式碼沒有搭配的開始格式碼",
					@"End marker does not have matching start marker"),

				new CheckingMessageInfo(MessageId.Ref_EndMarkerUnmatched,
					@"End marker does not have matching start marker: {0}",
					@"Marcador final no tiene un marcador de inicio correspondiente: {0}",
					@"Endauszeichnung hat keinen passende Anfangsauszeichnung: {0}",
					@"Marqueur de fin sans marqueur de début correspondant : {0}",
					@"Fechamento de marcador não possui abertura de marcador correspondente: {0}",
					@"У конечного маркера должен быть соответствующий начальный маркер: {0}",
					@"结束格式码没有匹配的开始格式码：{0}",
					@"結束格式碼沒有搭配的開始格式碼：{0}",
					@"Markah akhir tidak memiliki markah awal yang cocok: {0}"),

				new CheckingMessageInfo(MessageId.Mark_MarkerWrongPlace,
					@"Marker cannot occur here",
					@"",
					@"",
					@"Marqueur non valide ici",
					@"Marcador não pode estar aqui",
					@"Маркер не может стоять здесь",
					@"此处不能出现格式码",
					@"此處不能出現格式碼",
					@"Penanda tidak dapat digunakan di sini"),

				new CheckingMessageInfo(MessageId.Mark_MarkerWrongPlace,
					@"Marker cannot occur here: {0}",
					@"Marcador no puede ocurrir aquí: {0}",
					@"Auszeichnung kann hier nicht auftreten: {0}",
					@"Emplacement de marqueur non valide : {0}",
					@"Marcador não pode ser usado aqui: {0}",
					@"Маркер не может стоять здесь: {0}",
					@"格式码不能出现在这里： {0}",
					@"格式碼不能出現在這裡：{0}",
					@"Markah tidak dapat muncul di sini: {0}"),

				new CheckingMessageInfo(MessageId.Mark_CallerMissing,
					@"Missing footnote or cross reference caller",
					@"Falta llamador de nota al pie o referencia cruzada",
					@"Fehlendes Fußnoten- oder Querverweiszeichen",
					@"Rappel de note de bas de page ou de renvoi manquant",
					@"Faltando chamada de nota ou chamada de referência",
					@"Отсутствует знак вызова сноски или параллельного места",
					@"没有脚注或经文参照码",
					@"沒有註腳或經文參照碼",
					@"Nomor/huruf panggil catatan kaki atau referensi silang tidak ditemui"),

				new CheckingMessageInfo(MessageId.Mark_NoteMarkerOutsidePara,
					@"Note marker without a paragraph marker",
					@"Marcador de nota sin un marcador de párrafo",
					@"Anmerkungsauszeichnung ohne Absatzauszeichnung",
					@"Marqueur de note sans marqueur de paragraphe",
					@"Marcador de nota sem um marcador de parágrafo",
					@"Маркер комментария без маркера абзаца.",
					@"附注格式码没有段落格式码",
					@"附註格式碼沒有段落格式碼",
					@"Markah catatan tanpa markah paragraf"),

				new CheckingMessageInfo(MessageId.Mark_NoteNotClosed,
					@"Note \{0} not closed",
					@"",
					@"",
					@"Note \{0} non terminé",
					@"Nota \{0} não fechada",
					@"Комментарий \{0} не закрыт",
					@"附注 \{0} 未关闭",
					@"附註 \{0} 未關閉",
					@"Note \{0} not closed"),

				new CheckingMessageInfo(MessageId.Mark_NoteNotClosed,
					@"Note not closed: {0}",
					@"Nota no cerrada: {0}",
					@"Anmerkung nicht geschlossen: {0}",
					@"Note non fermée : {0}",
					@"Nota sem fechamento: {0}",
					@"Комментарий не закрыт: ({0})",
					@"附注未关闭：{0}",
					@"附註未關閉：{0}",
					@"Catatan tidak ditutup: {0}"),

				new CheckingMessageInfo(MessageId.Mark_SidebarNotClosed,
					@"Study Bible sidebar not closed: {0}",
					@"Barra lateral de Biblia de estudio no está cerrada: {0}",
					@"Studienbibel-Seitenleiste nicht geschlossen: {0}",
					@"Encadré de Bible d'étude non fermé : {0}",
					@"Quadro (sidebar) de nota de estudo sem fechamento: {0}",
					@"Боковая панель Толковой библии не закрыта: {0}",
					@"研读本圣经边栏未关闭：{0}",
					@"研讀本聖經邊欄未關閉：{0}",
					@"Kolom Pinggir Alkitab Studi tidak ditutup: {0}"),

				new CheckingMessageInfo(MessageId.Mark_Unknown,
					@"Unknown marker",
					@"",
					@"",
					@"Marqueur inconnu",
					@"Marcador desconhecido",
					@"Неопредленный маркер",
					@"不明的格式码",
					@"不明的格式碼",
					@"Penanda tidak diketahui"),

				new CheckingMessageInfo(MessageId.Mark_Unknown,
					@"Unknown marker: {0}",
					@"Marcador desconocido: {0}",
					@"Unbekannte Auszeichnung: {0}",
					@"Marqueur inconnu : {0}",
					@"Marcador desconhecido: {0}",
					@"Неизвестный маркер: {0}",
					@"未知格式码：{0}",
					@"未知格式碼：{0}",
					@"Markah tidak dikenal: {0}"),

				new CheckingMessageInfo(MessageId.Mark_VerseOutsidePara,
					@"Verse marker without a paragraph marker",
					@"Marcador de versículo sin un marcador de párrafo",
					@"Versauszeichnung ohne Absatzauszeichnung.",
					@"Marqueur de verset sans marqueur de paragraphe",
					@"Marcador de versículo sem um marcador de parágrafo",
					@"Маркер стиха без маркера абзаца.",
					@"节格式码没有段落格式码",
					@"節格式碼沒有段落格式碼",
					@"Markah ayat tanpa markah paragraf"),

				new CheckingMessageInfo(MessageId.Mark_MarkerMissing,
					@"Missing marker: {0}",
					@"Falta marcador: {0}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Mark_OriginRefUnexpected,
					@"Most notes of this type do not have an origin reference",
					@"La mayoría de las notas de este tipo no tienen una referencia de origen",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Mark_MissingOriginRefUnexpected,
					@"Most notes of this type have an origin reference",
					@"La mayoría de las notas de este tipo tienen una referencia de origen",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Mark_NoteCallerUnexpected,
					@"Note caller is not the expected value ({0})",
					@"Llamador de nota no es el valor esperado ({0})",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Mark_ReopenedCharStyle,
					@"Same character style is closed and reopened: {0}",
					@"El mismo estilo de carácter se cerró y reabrió: {0}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.MixedCapitalization,
					@"Word has mixed capitalization",
					@"",
					@"",
					@"Ce mot a la mise en majuscules mixte",
					@"Palavra misturou maiúsculas e minúsculas",
					@"В слове смешаны заглавные и строчные",
					@"字词混用大写",
					@"字詞混用大寫",
					@"Word has mixed capitalization"),

				new CheckingMessageInfo(MessageId.MixedCapitalization,
					@"Word has mixed capitalization: {0}",
					@"Palabra tiene combinación de mayúsculas y minúsculas: {0}",
					@"Wort hat gemischte Groß- und Kleinschreibung: {0}",
					@"Mot à mise en majuscules mixte : {0}",
					@"Palavra possui maiúsculas e minúsculas misturadas: {0}",
					@"В слове смешаны строчные и заглавные: {0}",
					@"有混用大写的字词：{0}",
					@"有混用大寫的字詞：{0}",
					@"Kata yang memiliki campuran huruf besar dan huruf kecil: {0}"),

				new CheckingMessageInfo(MessageId.Num_FinalPuncInvalid,
					@"Invalid final punctuation: {0}",
					@"Puntuación final no válida: {0}",
					@"",
					@"Ponctuation finale non valide :",
					@"Pontuação final inválida: {0}",
					@"",
					@"无效的结尾标点：{0}",
					@"無效的結尾標點：{0}",
					@"Tanda baca akhir tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Num_InitialPuncInvalid,
					@"Invalid initial punctuation: {0}",
					@"Puntuación inicial no válida: {0}",
					@"",
					@"Ponctuation initiale non valide :",
					@"Pontuação inicial inválida: {0}",
					@"",
					@"无效的起首标点：{0}",
					@"無效的起首標點：{0}",
					@"Tanda baca awal tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Num_LeadingZeroInvalid,
					@"Invalid leading zero: {0}",
					@"Cero inicial no válido: {0}",
					@"",
					@"Zéro initial non valide : {0}",
					@"Zero à esquerda inválido: {0}",
					@"",
					@"Invalid leading zero: {0}",
					@"Invalid leading zero: {0}",
					@"Angka nol yang mendahului tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Num_MedialPuncInvalid,
					@"Invalid medial punctuation: {0}",
					@"Puntuación medial no válida: {0}",
					@"Puntuación medial no válido: {0}",
					@"",
					@"Ponctuation mediale non valide :",
					@"Pontuação medial inválida: {0}",
					@"",
					@"无效的居中标点：{0}",
					@"無效的置中標點：{0}",
					@"Tanda baca medial tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Num_NumInvalid,
					@"Invalid number: {0}",
					@"Número no válido: {0}",
					@"",
					@"Numéro non valide : {0}",
					@"Número inválido: {0}",
					@"",
					@"无效数字：{0}",
					@"無效數字：{0}",
					@"Angka tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Num_DecimalPtInvalid,
					@"Invalid use of decimal point: {0}",
					@"Uso no válido de punto decimal: {0}",
					@"",
					@"Utilisation non valide du séparateur décimal : {0}",
					@"Uso inválido de pontuação decimal: {0}",
					@"",
					@"无效使用小数点：{0}",
					@"無效使用小數點：{0}",
					@"Penggunaan tanda desimal tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Num_ThousandsSepUseInvalid,
					@"Invalid use of thousands separator: {0}",
					@"Uso no válido de separación de miles: {0}",
					@"",
					@"Utilisation non valide du séparateur de milliers : {0}",
					@"Uso inválido do separador de milhares: {0}",
					@"",
					@"无效使用千位分隔符：{0}",
					@"無效使用千位分隔符：{0}",
					@"Pemisah angka ribuan tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Num_ThousandsSepMissing,
					@"Missing thousands separator: {0}",
					@"Falta el separador de miles: {0}",
					@"",
					@"Séparateur de milliers manquant : {0}",
					@"Faltando separador de milhares: {0}",
					@"",
					@"没有千位分隔符：{0}",
					@"沒有千位分隔符：{0}",
					@"Kehilangan ribuan pemisah: {0}"),

				new CheckingMessageInfo(MessageId.Num_TooManyDecimalPlaces,
					@"Too many decimal places: {0}",
					@"Demasiados decimales: {0}",
					@"",
					@"Trop de décimales : {0}",
					@"Lugares decimais excedentes: {0}",
					@"",
					@"太多小数位数：{0}",
					@"太多小數位數：{0}",
					@"Terlalu banya tempat desimal: {0}"),

				new CheckingMessageInfo(MessageId.FinalPuncPara_ParaEndPuncMissing,
					@"Punctuation missing at end of paragraph",
					@"Puntuación faltante al final del párrafo",
					@"",
					@"Ponctuation manquante à la fin du paragraphe",
					@"",
					@"",
					@"段落结尾没有标点符号",
					@"段落結尾沒有標點符號",
					@""),

				new CheckingMessageInfo(MessageId.Pair_PuncUnmatched,
					@"Unmatched punctuation",
					@"Puntuación no coincidente",
					@"Nicht übereinstimmende Interpunktion.",
					@"Ponctuation sans pair",
					@"Pontuação não combinada",
					@"Знак препинания без надлежащей пары",
					@"不匹配的标点符号",
					@"不搭配的標點符號",
					@"Pasangan tanda baca yang tidak cocok"),

				new CheckingMessageInfo(MessageId.Pair_PuncUnmatched,
					@"Unmatched punctuation: {0}",
					@"Puntuación sin coincidencia: {0}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Pair_Overlapping,
					@"Overlapping pair",
					@"La superposición de un par",
					@"Überlappendes Paar",
					@"Paire chevauchante",
					@"Par sobreposto",
					@"Перекрывающиеся пары",
					@"重复的配对标点",
					@"重複的搭配標點",
					@"Pasangan yang tumpang tindih"),

				new CheckingMessageInfo(MessageId.Pair_Overlapping,
					@"Overlapping pair: {0}",
					@"Par de puntuaciones superpuesto: {0}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Punc_ComboInvalid,
					@"Invalid or unknown punctuation combination: {0}",
					@"Combinación de puntuación no válida o desconocida: {0}",
					@"",
					@"Combinaison de ponctuation non valide ou inconnue : {0}",
					@"Combinação de pontuação inválida ou desconhecida: {0}",
					@"",
					@"无效或未知的标点符号组合：{0}",
					@"無效或未知的標點符號組合：{0}",
					@"Kombinasi tanda baca tidak dikenal atau tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Punc_Invalid,
					@"Invalid or unknown punctuation",
					@"",
					@"Ungültige oder unbekannte Zeichensetzung",
					@"Ponctuation non valide ou inconnue",
					@"Pontuação inválida ou desconhecida",
					@"Неверный или неопределенный знак препинания",
					@"无效或不明确的标点符号",
					@"無效或不明確的標點符號",
					@"Tanda baca yang tidak sah atau tidak kenal"),

				new CheckingMessageInfo(MessageId.Punc_Invalid,
					@"Invalid or unknown punctuation: {0}",
					@"Puntuación no válida o desconocida: {0}",
					@"",
					@"Ponctuation non valide ou inconnue : {0}",
					@"Pontuação inválida ou desconhecida: {0}",
					@"",
					@"无效或未知的标点符号：{0}",
					@"無效或未知的標點符號：{0}",
					@"Tanda baca tidak dikenal atau tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.QuotText_QuoteNotInVerse,
					@"Quoted text not found in verse: {0}",
					@"Texto citado no se encuentra en el versículo: {0}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.RepeatedWord,
					@"Repeated word",
					@"Palabra repetida",
					@"Wiederholtes Wort",
					@"Mot répété",
					@"Palavra repetida",
					@"Список повторов слов..",
					@"重复字词",
					@"重複字詞",
					@"Pengulangan kata"),

				new CheckingMessageInfo(MessageId.RepeatedWord,
					@"Repeated word: {0}",
					@"Palabra repetida: {0}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.FinalPuncSent_CapitalMissingAfterSent,
					@"Missing capital after sentence final punctuation",
					@"",
					@"Fehlendes Kapital nach satzabschließendem Satzzeichen",
					@"Majuscule manquante après ponctuation de fin de phrase",
					@"Maiúscula faltando após ponto final de frase",
					@"Отсутствует заглавная после конечнного знака пунктуации",
					@"句末标点之后未用大写",
					@"句末標點之後未用大寫",
					@"Missing capital after sentence final punctuation"),

				new CheckingMessageInfo(MessageId.FinalPuncSent_CapitalMissingAfterSent,
					@"Missing capital after sentence final punctuation: {0}",
					@"Falta mayúscula después de la puntuación final: {0}",
					@"Falta mayúscula después de la puntuación final de la frase: {0}",
					@"",
					@"Majuscule manquante après ponctuation de fin de phrase : {0}",
					@"Maiúsculas e minúsculas misturadas após ponto final da sentença: {0}",
					@"",
					@"在句末标点：{0} 之后没有大写",
					@"在句末標點：{0} 之後沒有大寫",
					@"Kehilangan huruf besar setelah tanda baca di akhir kalimat: {0}"),

				new CheckingMessageInfo(MessageId.CapStyle_MarkerTextNotCapital,
					@"Text of marker/style does not begin with a capital: {0}",
					@"Texto del marcador/estilo no empieza con una letra mayúscula: {0}",
					@"",
					@"Le texte du marqueur/style n'a pas une majuscule au début : {0}",
					@"Texto do marcador/estilo não começou com maiúscula: {0}",
					@"",
					@"不以大写字母来开始的格式码／样式的文本：{0}",
					@"不以大寫字母來開始的格式碼／樣式的文本：{0}",
					@"Teks markah/gaya tidak dimulai dengan huruf besar: {0}"),

				new CheckingMessageInfo(MessageId.Ref_xoFollowsXo,
					@"\xo cannot immediately follow \xo",
					@"\xo no puede seguir inmediatamente otra \xo",
					@"\xo kann nicht unmittelbar auf \xo folgen",
					@"\xo ne peut pas suivre directement \xo",
					@"\xo não pode seguir imediatamente outro \xo",
					@"Маркер \xo не может стоять непосредственно за \xo",
					@"\xo 不能紧接着 \xo",
					@"\xo 不能緊接著 \xo",
					@"\xo tidak dapat secara langsung mengikuti \xo"),

				new CheckingMessageInfo(MessageId.Ref_OriginRefFoundButWrong,
					@"Expected reference {2}[{0}] but found reference {2}[{1}] in \xo origin",
					@"",
					@"Verweis {2} [{0}] erwartet, aber Verweis {2} [{1}] gefunden für Ausgangspunkt bei \xo",
					@"Référence {2}[{0}] attendu mais référence {2}[{1}] trouvé dans l'origine de \xo",
					@"Referência esperada {2}[{0}], mas foi encontrada a referência {2}[{1}] no \xo de origem",
					@"Предполагается, что ссылка будет иметь вид {2}[{0}], однако в исходной точке \xo ссылка записана как {2}[{1}]",
					@"在 \xo 预期参照 {2}[{0}] 但却发现了参照 {2}[{1}]",
					@"在 \xo 預期參照 {2}[{0}] 但卻發現了參照 {2}[{1}]",
					@"Expected reference {2}[{0}] but found reference {2}[{1}] in \xo origin"),

				new CheckingMessageInfo(MessageId.Ref_OriginRefFoundButWrong,
					@"Expected reference {3}[{0}] but found reference {3}[{1}] in {2} origin",
					@"Referencia esperado {3}[{0}] pero se encontró referencia {3}[{1}] en {2} origen",
					@"",
					@"Référence {3}[{0}] attendue mais référence {3}[{1}] trouvée dans l'origine de {2}",
					@"Referência esperada {3}[{0}] mas encontrou a referência {3}[{1}] na origem {2}",
					@"",
					@"预期在 {2} 参照显示码有参照 {3}[{0}] 但找到 {3}[{1}]",
					@"預期在 {2} 參照顯示碼有參照 {3}[{0}] 但找到 {3}[{1}]",
					@"Referensi yang diharapkan adalah {3}[{0}] tetapi referensi yang ditemukan {3}[{1}] dalam asal {2}"),

				new CheckingMessageInfo(MessageId.Ref_OriginRefFoundButWrong,
					@"Expected origin reference [{3}{0}{3}] but found reference [{3}{1}{3}] in {2} origin",
					@"Referencia de origen esperado [{3}{0}{3}], pero se encontró referencia [{3}{1}{3}] en el origen de {2}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginSegNotDefined,
					@"Expected segment (but not enough segments defined) and found {1}[{0}] in \xo origin",
					@"Segmento esperado (pero no suficientes segmentos definidos) y se encontró {1}[{0}] en \xo de origen",
					@"Erwartetes Segment {1} [{0}] gefunden für Ausgangspunkt bei \xo,  aber nicht genügend Segmente definiert.",
					@"Segment attendu (mais segments insuffisants définis) et {1}[{0}] trouvé dans l'origine de \xo",
					@"Segmento esperado (porém não há segmentos suficientes definidos) e foi encontrado {1}[{0}] na origem do \xo",
					@"Допустимый фрамент стиха (однако нет других сенментов) обнаружен в {1}[{0}] в исходной точке \xo.",
					@"预期有分段（但没有限定足够的分段）和找到 {1}[{0}] 在 \xo 参照显示码（\xo..\xt）",
					@"預期有分段（但沒有限定足夠的分段）和找到 {1}[{0}] 在 \xo 參照顯示碼（\xo..\xt）",
					@"Segmen ayat yang diharapkan (tetapi segmen yang sudah ditentukan tidak mencukupi harapan) dan ditemukan {1}[{0}] dalam asal \xo"),

				new CheckingMessageInfo(MessageId.Ref_OriginSegNotDefined,
					@"Expected segment (but not enough segments defined) and found [{1}{0}{1}] in \xo origin",
					@"Segmento esperado (pero no hay suficientes segmentos definidos) y encontrado [{1}{0}{1}] en el origen \xo",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginSegFoundButWrong,
					@"Expected origin segment [{0}] but found [{1}]",
					@"",
					@"",
					@"@Segment d'origin [{0}] attendu, mais [{1}] trouvé",
					@"Divisão de versículo inicial esperada [{0}] mas encontrou [{1}]",
					@"",
					@"预期参照显示码（\xo..\xt）段 [{0}] 但发现了 [{1}]",
					@"預期參照顯示碼（\xo..\xt）段 [{0}] 但發現了 [{1}]",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginSegFoundButWrong,
					@"Expected segment {2}[{0}] but found {2}[{1}] in \xo origin",
					@"Segmento esperado {2}[{0}] pero se encontró {2}[{1}] en \xo de origen",
					@"Segment {2} [{0}] erwartet, aber Segment {2} [{1}] gefunden für Ausgangspunkt bei \xo",
					@"Segment {2}[{0}] attendu mais {2}[{1}] trouvé dans l'origine de \xo",
					@"Segmento esperado {2}[{0}], mas foi encontrado {2}[{1}] na origem do \xo",
					@"Предполагается, что ссылка будет иметь вид {2}[{0}], однако в исходной точке \xo ссылка записана как {2}[{1}]",
					@"预期 {2}[{0}] 段在 \xo 参照显示码（\xo..\xt）但却找到了 {2}[{1}] 段？？？",
					@"預期 {2}[{0}] 段在 \xo 參照顯示碼（\xo..\xt）但卻找到了 {2}[{1}] 段？？？",
					@"Segmen ayat yang diharapkan {2}[{0}] tetapi yang ditemukan {2}[{1}] dalam asal \xo"),

				new CheckingMessageInfo(MessageId.Ref_OriginSegFoundButWrong,
					@"Expected segment [{2}{0}{2}] but found [{2}{1}{2}] in \xo origin",
					@"Se espera el segmento [{2}{0}{2}], pero se encontró [{2}{1}{2}] en el origen \xo",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginInvalid,
					@"Origin invalid: {0}",
					@"",
					@"",
					@"",
					@"Origem inválida: {0}",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginInvalid,
					@"Origin invalid{1}: {0}",
					@"",
					@"",
					@"@Origin non valide{1}: {0}",
					@"",
					@"",
					@"参照显示码（\xo..\xt）无效 {1}: {0}",
					@"參照顯示碼（\xo..\xt）無效 {1}: {0}",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginInvalid,
					@"Invalid reference in \xo origin{1}: {0}",
					@"",
					@"Ungültiger Verweis für Ausgangspunkt bei \xo {1}: {0}",
					@"Référence non valide dans l'origine de \xo{1}: {0}",
					@"Referência não válida no \xo da origem {1}: {0}",
					@"Неверная ссылка в \xo {1}: {0}",
					@"无效的参照在 \xo 参照显示码（\xo..\xt）{1}：{0}",
					@"無效的參照在 \xo 參照顯示碼（\xo..\xt）{1}：{0}",
					@"Invalid reference in \xo origin{1}: {0}"),

				new CheckingMessageInfo(MessageId.Ref_OriginInvalid,
					@"Invalid reference in {1} origin{2}: {0}",
					@"Referencia no válida en {1} origen{2}: {0}",
					@"",
					@"Référence non valide dans l'origine de {1} {2} : {0}",
					@"Referência inválida na {1} origem {2}: {0}",
					@"",
					@"无效参照在 {1} 参照显示码 {2}：{0}？？？",
					@"無效參照在 {1} 參照顯示碼 {2}: {0}？？？",
					@"Referensi dalam{1} asal {2} tidak valid: {0}"),

				new CheckingMessageInfo(MessageId.Ref_OriginInvalid,
					@"Invalid reference in {1} origin: {2}{0}{2}",
					@"Referencia no válida en {1} origen: {2}{0}{2}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_CallerMissing,
					@"Missing caller",
					@"Falta llamador de nota",
					@"Fehlendes Anmerkungszeichen",
					@"Rappel manquant",
					@"Chamada faltando",
					@"Отсутствует знак сноски в основном тексте",
					@"没有调用码（章节或脚注码）",
					@"沒有編碼（章節或註腳碼）",
					@"Nomor/huruf panggil referensi silang tidak ditemui"),

				new CheckingMessageInfo(MessageId.Ref_FinalPuncMissing,
					@"Missing final punctuation",
					@"",
					@"Fehlendes abschließendes Satzzeichen",
					@"Ponctuation finale manquante",
					@"Pontuação final faltando",
					@"Отсутствуют конечные знаки препинания",
					@"没有结束的标点",
					@"沒有結束的標點",
					@"Missing final punctuation"),

				new CheckingMessageInfo(MessageId.Ref_FinalPuncMissing,
					@"Scripture Reference has no final punctuation",
					@"Referencia no tiene puntuación final",
					@"",
					@"Référence biblique n'a pas de ponctuation finale",
					@"Referência bíblica sem pontuação final",
					@"",
					@"经文参照没有结尾标点",
					@"經文參照沒有結尾標點",
					@"Referensi Ayat tidak memiliki tanda baca akhir"),

				new CheckingMessageInfo(MessageId.Ref_FinalPuncMissing,
					@"Missing final punctuation: {1}{0}{1}",
					@"Falta puntuación final: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_PuncBeforeOriginMissing,
					@"Missing or invalid punctuation before \xo: {0}",
					@"",
					@"",
					@"",
					@"Pontuação faltando ou inválida antes de \xo: {0}",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_PuncBeforeOriginMissing,
					@"Missing or invalid punctuation before \xo{1}: {0}",
					@"Puntuación antes de \xo{1: {0}} falta o no es válida",
					@"Fehlende oder ungültige Interpunktion vor \xo{1}: {0}",
					@"Ponctuation manquante ou non valide avant \xo{1}: {0}",
					@"Pontuação faltando ou não válida antes do \xo {1}: {0}",
					@"Отсутствует или неверные знаки препинания перед \xo{1}: {0}",
					@"在 \xo{1}: {0} 之前找不到标点或标点无效",
					@"在 \xo{1}: {0} 之前找不到標點或標點無效",
					@"Tanda baca hilang atau tidak valid sebelum \xo{1}: {0}"),

				new CheckingMessageInfo(MessageId.Ref_PuncBeforeOriginMissing,
					@"Missing or invalid punctuation before \xo: {1}{0}{1}",
					@"Puntuación faltante o no válido antes \xo: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginSegMissing,
					@"Missing origin segment [{0}]",
					@"",
					@"",
					@"@Segment d'origin [{0}] manquant",
					@"Divisão de versículo inicial faltando [{0}]",
					@"",
					@"没有参照显示码（\xo..\xt）段 [{0}]",
					@"沒有參照顯示碼（\xo..\xt）段 [{0}]",
					@""),

				new CheckingMessageInfo(MessageId.Ref_FootnoteOriginMissing,
					@"Missing reference in \fr origin",
					@"Falta referencia en \fr origen",
					@"",
					@"Référence manquante dans l'origine de \xo",
					@"Referência faltando na origem de \fr",
					@"",
					@"在 \fr 参照显示码没有参照",
					@"在 \fr 參照顯示碼沒有參照",
					@"Kehilangan referensi dalam asal \fr"),

				new CheckingMessageInfo(MessageId.Ref_OriginSegOrRefMissing,
					@"Missing reference or segment in \xo origin",
					@"Falta de referencia o segmento en el origen \xo",
					@"Fehlender Verweis oder Segmentangabe für Ausgangspunkt bei  \xo",
					@"Référence ou segment manquant dans l'origine de \xo",
					@"Faltando referência ou segmento na origem do \xo",
					@"Отсутствует ссылка или сегмент в поле \xo",
					@"在 \xo 参照显示码（\xo..\xt）没有参照或段",
					@"在 \xo 參照顯示碼（\xo..\xt）沒有參照或段",
					@"Kehilangan referensi atau segmen ayat dalam asal \xo"),

				new CheckingMessageInfo(MessageId.Mark_MissingOriginRefUnexpected,
					@"Origin missing",
					@"",
					@"",
					@"@Origin manquant",
					@"Origem faltando",
					@"",
					@"没有参照显示码（\xo..\xt）",
					@"沒有參照顯示碼（\xo..\xt）",
					@""),

				new CheckingMessageInfo(MessageId.Ref_MarkerUnexpected,
					@"Unexpected marker{1}: {0}",
					@"Marcadores inesperados{1}: {0}",
					@"Unerwartete Auszeichnung{1}: {0}",
					@"Marqueur inattendu{1}: {0}",
					@"Marcador inesperado {1}: {0}",
					@"Недопустимый маркер {1}: {0}",
					@"未预期的格式码 {1}: {0}",
					@"未預期的格式碼 {1}: {0}",
					@"Markah yang tidak diharapkan {1}: {0}"),

				new CheckingMessageInfo(MessageId.Ref_MarkerUnexpected,
					@"Unexpected marker: {1}{0}{1}",
					@"Marcador inesperado: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginSegUnexpected,
					@"Unexpected origin segment [{0}]",
					@"",
					@"",
					@"@Segment d'origin inattendu [{0}]",
					@"Divisão de versículo inicial inexperada [{0}]",
					@"",
					@"未预期的参照显示码（\xo..\xt）段 [{0}]",
					@"未預期的參照顯示碼（\xo..\xt）段 [{0}]",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginSegUnexpected,
					@"Unexpected segment {1}[{0}] in \xo origin",
					@"Segmento inesperado {1}[{0}] en \xo de origen",
					@"Unerwartetes Segment {1} [{0}] für Ausgangspunkt bei \xo",
					@"Segment inattendu {1}[{0}] dans l'origine de \xo",
					@"Segmento inesperado {1}[{0}] na origem do \xo",
					@"Указан неверный фрамент стиха {1}[{0}] в исходной точке \xo.",
					@"未预期的 {1}[{0}] 段在 \xo 参照显示码（\xo..\xt）？？？",
					@"未預期的 {1}[{0}] 段在 \xo 參照顯示碼（\xo..\xt）？？？",
					@"Segmen ayat yang tidak diharapkan {1}[{0}] pada asal \xo"),

				new CheckingMessageInfo(MessageId.Ref_OriginSegUnexpected,
					@"Unexpected segment [{1}{0}{1}] in \xo origin",
					@"Segmento inesperado [{1}{0}{1}] en el origen \xo",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_OriginSegMissingOrUnexpected,
					@"Unexpected segment {2}[{0}] or missing segment {2}[{1}] in \xo origin",
					@"Segmento inesperado {2}[{0}] o falta segmento {2}[{1}] en \xo de origen",
					@"Unerwartetes Segment {2} [{0}] oder fehlendes Segment {2} [{1}] für Ausgangspunkt bei \xo",
					@"Segment inattendu {2}[{0}] ou segment manquant {2}[{1}] dans l'origine de \xo",
					@"Segmento inesperado {1}[{0}] ou segmento faltando {2}[{1}] na origem do \xo",
					@"Указан неверный фрамент стиха {2}[{0}] или отсутствует фрагмент {2}[{1}] в исходной точке \xo.",
					@"未预期 {2}[{0}] 段或没有{2}[{1}] 段在 \xo 参照显示码（\xo..\xt）",
					@"未預期 {2}[{0}] 段或沒有 {2}[{1}] 段在 \xo 參照顯示碼（\xo..\xt）",
					@"Segmen ayat yang tidak diharapkan {2}[{0}] atau yang hilang {2}[{1}] pada asal \xo"),

				new CheckingMessageInfo(MessageId.Ref_OriginSegMissingOrUnexpected,
					@"Unexpected segment [{2}{0}{2}] or missing segment [{2}{1}{2}] in \xo origin",
					@"Segmento inesperado [{2}{0}{2}] o falta segmento [{2}{1}{2}] en el origen \xo",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_EndMarkerUnmatched,
					@"Unmatched \xdc* marker",
					@"",
					@"",
					@"",
					@"Marcador \xdc* sem abertura",
					@"",
					@"不匹配的 \xdc* 格式码",
					@"不搭配的 \xdc* 格式碼",
					@""),

				new CheckingMessageInfo(MessageId.Ref_EndMarkerUnmatched,
					@"Unmatched \xt* marker",
					@"",
					@"",
					@"",
					@"Marcador \xt* sem abertura",
					@"",
					@"不匹配的 \xt* 格式码",
					@"不搭配的 \xt* 格式碼",
					@""),

				new CheckingMessageInfo(MessageId.Ref_EndMarkerUnmatched,
					@"Unmatched end marker{1}: {0}",
					@"Marcador de cierre sin su par{1}: {0}",
					@"Nicht übereinstimmende Endauszeichnung {1}: {0}",
					@"Marqueur de fin sans marqueur de début correspondant {1}: {0}",
					@"Fechamento de marcador isolado {1}: {0}",
					@"Закрывающий маркер без открывающего {1}: {0}",
					@"不匹配的结束格式码 {1}: {0}",
					@"不搭配的結束格式碼 {1}: {0}",
					@"Markah akhir yang tidak cocok{1}: {0}"),

				new CheckingMessageInfo(MessageId.Ref_EndMarkerUnmatched,
					@"Unmatched end marker: {1}{0}{1}",
					@"Marcador final desemparejado: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Mark_EmptyMarker,
					@"Empty marker",
					@"",
					@"",
					@"Marqueur vide",
					@"Marcador vazio",
					@"Пустой маркер",
					@"格式码没有内容",
					@"格式碼沒有內容",
					@"Empty marker"),

				new CheckingMessageInfo(MessageId.Ref_FinalParenMissing,
					@"Missing final parenthesis",
					@"Falta paréntesis final",
					@"Fehlende abschließende Klammer",
					@"Parenthèse finale manquante",
					@"Fechamento de parênteses faltando",
					@"Отсутствуют закрывающие скобки",
					@"没有结束的括号",
					@"沒有結束的括號",
					@"Kehilangan tanda kurung akhir"),

				new CheckingMessageInfo(MessageId.Ref_InitialParenMissing,
					@"Missing initial parenthesis",
					@"Falta paréntesis inicial",
					@"Fehlende eröffnende Klammer",
					@"Parenthèse initiale manquante",
					@"Abertura de parênteses faltando",
					@"Отсутствуют открывающие скобки",
					@"没有开始的括号",
					@"沒有開始的括號",
					@"Kehilangan tanda kurung buka"),

				new CheckingMessageInfo(MessageId.Ref_Missing,
					@"Missing reference",
					@"Falta referencia",
					@"Fehlender Verweis",
					@"Référence manquante",
					@"Referência faltando",
					@"Отсутствуют ссылки",
					@"没有参照",
					@"沒有參照",
					@"Referensi hilang"),

				new CheckingMessageInfo(MessageId.Ref_ParensNotExpected,
					@"Parentheses do not usually surround parallel passage references in this project",
					@"",
					@"",
					@"Des références aux textes parallèles ne se trouvent normalement pas entre parenthèses dans ce projet",
					@"Neste projeto os parênteses não aparecem normalmente ao redor de referências de passagem paralelas",
					@"",
					@"在这个项目里，括号通常不会包围平行经文参照。",
					@"在這個計劃裡，括號通常不會包圍平行經文參照。",
					@""),

				new CheckingMessageInfo(MessageId.Ref_ParensNotExpected,
					@"Parentheses usually do not surround references in {0} for this project",
					@"Paréntesis normalmente no rodear referencias en {0} para este proyecto",
					@"Klammern umgeben in der Regel keine Verweise in {0} für dieses Projekt",
					@"Les références dans {0} ne se trouvent normalement pas entre parenthèses dans ce projet",
					@"Normalmente, referências bíblicas não aparecem entre parênteses em {0} neste projeto",
					@"Скобки обычно не выделяют ссылки в {0} для данного проекта",
					@"这个项目的括号通常不会围住 {0} 的参照",
					@"這個計劃的括號通常不會圍住 {0} 的參照",
					@"Tanda kurung biasanya tidak mengurung referensi-referensi dalam {0} untuk proyek ini"),

				new CheckingMessageInfo(MessageId.Ref_ParensExpected,
					@"Parentheses usually surround parallel passage references in this project",
					@"",
					@"",
					@"Des références aux textes parallèles sont se trouvent normalement entre parenthèses dans ce projet",
					@"Neste projeto os parênteses aparecem normalmente ao redor de referências de passagens paralelas",
					@"",
					@"在这个项目里，括号通常用来包围平行经文参照。",
					@"在這個計劃裡，括號通常用來包圍平行經文參照。",
					@""),

				new CheckingMessageInfo(MessageId.Ref_ParensExpected,
					@"Parentheses usually surround references in {0} for this project",
					@"Paréntesis normalmente rodear referencias en {0} para este proyecto",
					@"Klammern umgeben in der Regel Verweise in {0} in diesem Projekt",
					@"Les références dans {0} se trouvent normalement entre parenthèses dans ce projet",
					@"Normalmente, referências bíblicas aparecem entre parênteses em {0} neste projeto",
					@"Скобки обычно выделяют ссылки в {0} для данного проекта",
					@"这个项目的括号通常围住 {0} 的参照",
					@"這個計劃的括號通常圍住 {0} 的參照",
					@"Tanda kurung biasanya mengurung referensi-referensi dalam {0} untuk proyek ini"),

				new CheckingMessageInfo(MessageId.Quot_Unexpected,
					@"Unexpected quotation mark value",
					@"Signo de comillas inesperado",
					@"Unerwartetes Wert für Auszeichnung eines Anführungszeichens",
					@"Valeur inattendue de guillemet",
					@"Marcador de citação inesperado",
					@"Неожмданное значение цитатного выделения",
					@"未预期的引号值",
					@"未預期的引號值",
					@"Nilai tanda kutip yang tidak diharapkan"),

				new CheckingMessageInfo(MessageId.Quot_PrimQuotMarkFoundButAltExpected,
					@"A Primary quotation mark was found when an Alternate quotation mark was expected",
					@"Una comilla primaria se encontró cuando se esperaba una comilla alternativa",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Quot_AltQuotMarkFoundButPrimExpected,
					@"An Alternate quotation mark was found when a Primary quotation mark was expected",
					@"Una comilla alternativa se encontró cuando se esperaba una comilla primaria",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Quot_CloserUnexpected,
					@"Closing quote found without matching opening. Sometimes caused by missing continuers",
					@"Comilla final encontrada sin tener una comilla de apertura correspondiente. A veces causado por continuadores que faltan.",
					@"Cierre de comillas encontrado sin tener una comilla de apertura correspondiente. A veces causado por continuadores que faltan.",
					@"Abschließenden Anführungszeichen ohne dazugehörige Eröffnung gefunden. Dies wird manchmal verursacht durch fehlende Weiterführungszeichen.",
					@"Guillemet fermant sans guillemet ouvrant correspondant. Un manque de guillemet de continuation peut provoquer cette erreur",
					@"Fechamento de citação encontrado sem abertura correspondente. Algumas vezes isso é causado por falta de caracteres de continuação de citação",
					@"Есть закрывающая кавычка без открывающей. Может быть вызвано отстутствием знака продолжения",
					@"找到右引号但没有匹配的左引号。有时这是由于缺少延续符",
					@"找到關引號但沒有搭配的開引號。有時這是由於缺少延續符",
					@"Kutip tutup ditemukan tanpa pasangan tanda kutip yang cocok. Hal ini seringkali diakibatkan oleh hilangnya pelanjut kutipan."),

				new CheckingMessageInfo(MessageId.Quot_ContinuerMissingOrNotClosed,
					@"Continuers are missing OR quote not closed - see preceding message for start",
					@"Continuadores faltan o cita no cerradas - ver mensaje anterior para el inicio",
					@"Weiterführungszeichen fehlen oder Zitat nicht geschlossen - beachte zunächst die oben beschriebene Meldung",
					@"Guillemets de continuation manquants OU citation non fermée - voir message précédent pour le début",
					@"Continuação de citação está faltando OU citação não foi fechada - veja mensagem anterior para saber onde citação foi aberta",
					@"Отсутствует знак продолжения ИЛИ цитата не закрыта, см. предыдущее сообщение",
					@"没有延续符 或 引语未关闭 ———— 见前面的信息查看开始",
					@"沒有延續符 或 引語未關閉 ———— 見前面的訊息查看開始",
					@"Tanda pelanjut kutipan tidak ditemukan ATAU kutipan belum ditutup - lihat pesan sebelumnya untuk memulai"),

				new CheckingMessageInfo(MessageId.Quot_OpenerUnexpected,
					@"Opening quote found without matching closing",
					@"Apertura de comillas encontrado sin comillas de cierre coincidente.",
					@"Öffnende Anführungszeichen ohne dazugehöriges Abschluss gefunden",
					@"Guillemet ouvrant sans guillemet fermant correspondant",
					@"Abertura de citação encontrada sem fechamento correspondente.",
					@"Открывающая кавычка без закрывающей",
					@"找到左引号但没有匹配的右引号",
					@"找到開引號但沒有搭配的關引號",
					@"Kutip buka ditemukan dapat kutip tutup yang cocok"),

				new CheckingMessageInfo(MessageId.Quot_Level3Unexpected,
					@"'Quote in Quote in Quote' without a Quote or 'Quote in Quote'",
					@"'Cita en cita en cita' sin una cita (primer nivel)  o 'cita en cita' (segunda nivel)",
					@"'Zitat im Zitat im Zitat' ohne ein Zitat oder 'Zitat im Zitat'",
					@"Citation de 3e niveau sans citation de 2e niveau",
					@"'Citação em citação em citação' sem uma citação ou 'citação em citação'",
					@"'Цитата в цитате цитаты' без 'Цитаты' или 'Цитаты в цитате'",
					@"有第三层引语但没有第一层或第二层引语",
					@"有第三層引語但沒有第一層或第二層引語",
					@"'Kutipan dalam Kutipan dalam Kutipan' tanpa sebuah Kutipan atau tanpa 'Kutipan dalam Kutipan'"),

				new CheckingMessageInfo(MessageId.Quot_Level2Unexpected,
					@"'Quote in Quote' without a Quote",
					@"'Cita en una cita' sin una cita (un primer nivel)",
					@"'Zitat im Zitat' ohne ein Zitat",
					@"Citation de 2e niveau sans citation de 1er niveau",
					@"'Citação em citação' sem uma citação",
					@"'Цитата в цитате'без 'Цитаты'",
					@"有第二层引语但没有第一层引语",
					@"有第二層引語但沒有第一層引語",
					@"'Kutipan dalam Kutipan' tanpa sebuah Kutipan"),

				new CheckingMessageInfo(MessageId.Quot_OpenedError,
					@"Quote opened - see following message for error",
					@"Cita abierta - véase el siguiente mensaje para el error",
					@"Zitat eröffnet – siehe folgende Fehlernachricht",
					@"Citation ouverte - voir message suivant pour l'erreur",
					@"Citação aberta - veja mensagem a seguir para identificar erro",
					@"Цитата открывается - см. сообщения об ошибках",
					@"第一层引语打开了 - 见下面的信息查看错误",
					@"第一層引語打開了 - 見下面的訊息查看錯誤",
					@"Kutipan dibuka - lihat pesan berikut mengenai kesalahan ini"),

				new CheckingMessageInfo(MessageId.Ref_CallerInWrongVerse,
					@"Caller in reference [{0}] but should be in [{1}]",
					@"Llamador de nota es en la referencia [{0}], pero debe estar en [{1}]",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_CallerInWrongVerseRange,
					@"Caller in reference [{0}] but should be within the range [{1}]",
					@"Llamador de nota es en la referencia [{0}], pero debe estar dentro del rango [{1}]",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_XtMarkerMissing,
					@"Missing \xt",
					@"Falta marcador \xt",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_BooksInWrongOrder,
					@"Book out of order: {1}{0}{1}",
					@"Libro fuera de orden: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_BookOnlyRefUnexpected,
					@"Book-only reference is not allowed for {0}: {2}{1}{2}",
					@"No está permitido referencia de sólo libro para {0}: {2}{1}{2}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_ChapterInWrongOrder,
					@"Chapter out of order: {1}{0}{1}",
					@"Capítulo fuera de orden: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_FinalPuncDuplicated,
					@"Duplicate final punctuation",
					@"Puntuación final está duplicada",
					@"Doppeltes abschließendes Satzzeichen",
					@"Ponctuation finale dupliquée",
					@"Pontuação final duplicada",
					@"Дублирование конечной пунктуации",
					@"重复的结尾标点",
					@"重複的結尾標點",
					@"Duplikat tanda baca akhir"),

				new CheckingMessageInfo(MessageId.Ref_FinalPuncDuplicated,
					@"Duplicate final punctuation: {1}{0}{1}",
					@"Duplicar puntuación final: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_ExtraMatInvalidAroundRangeSep,
					@"Extra material can not occur around range separator: {1}{0}{1}",
					@"Material extra no puede ocurrir alrededor de separador de rango: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_BookChapSepInvalid,
					@"Invalid book/chapter separator: {1}{0}{1}",
					@"Separador de Libro/Capítulo no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_BookInvalid,
					@"Invalid book: {1}{0}{1}",
					@"Libro no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_ChapNumInvalid,
					@"Invalid chapter number: {1}{0}{1}",
					@"Número de capítulo no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_ChapRangeSepInvalid,
					@"Invalid chapter range separator: {1}{0}{1}",
					@"Separador de rango de capítulo no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_ChapVerseSepInvalid,
					@"Invalid chapter/verse separator: {1}{0}{1}",
					@"Separador de capítulo/versículo no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_EndRangeInvalid,
					@"Invalid end range: {1}{0}{1}",
					@"Rango final no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_ExtraMatInvalid,
					@"Invalid extra material: {1}{0}{1}",
					@"Material extra no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_FinalPuncInvalid,
					@"Invalid final punctuation: {1}{0}{1}",
					@"Puntuación final, no válida: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_VerseSegInvalid,
					@"Invalid verse segment: {1}{0}{1}",
					@"Segmento del versículo no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_VerseSepInvalid,
					@"Invalid verse separator: {1}{0}{1}",
					@"Separador del versículo no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_RefAfterRangeMissing,
					@"Missing reference after Range of Chapters or Books",
					@"Falta referencia después del rango de los capítulos o libros",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_SepBetweenRefsMissing,
					@"Missing separator between references: {1}{0}{1}",
					@"Falta separador entre referencias: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_SpaceBetweenBkAndChapMissing,
					@"Missing space between book and chapter",
					@"Falta espacio entre el libro y el capítulo",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_VerseAfterSepMissing,
					@"Missing verse after verse separator: {1}{0}{1}",
					@"Falta versículo después de separador de versículo: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_MultipleBkChapRanges,
					@"Multiple book/chapter ranges",
					@"Múltiples rangos de libro/capítulo",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_DoesNotExist,
					@"Reference does not exist: {0}",
					@"",
					@"",
					@"",
					@"Referência não existente: {0}",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_DoesNotExist,
					@"Reference does not exist{1}: {0}",
					@"La referencia {1} no existe: {0}",
					@"Verweis nicht vorhanden{1}: {0}",
					@"Référence n'existe pas{1}: {0}",
					@"Referência não existente {1}: {0}",
					@"Нет ссылок {1}: {0}",
					@"参照不存在 {1}: {0}",
					@"參照不存在 {1}: {0}",
					@"Referensi tidak ada {1}: {0}"),

				new CheckingMessageInfo(MessageId.Ref_DoesNotExist,
					@"Reference does not exist: {1}{0}{1}",
					@"Referencia no existe: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_TargetInvalid,
					@"Target invalid: {0}",
					@"",
					@"",
					@"",
					@"Destino inválido: {0}",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_TargetInvalid,
					@"Target invalid{1}: {0}",
					@"Destino {1} no válido: {0}",
					@"Ziel ungültig{1}: {0}",
					@"Cible non valide{1}: {0}",
					@"Destino não válido {1}: {0}",
					@"Неверное назначение {1}: {0}",
					@"目标无效 {1}: {0}",
					@"目標無效 {1}: {0}",
					@"Tujuan tidak valid{1}: {0}"),

				new CheckingMessageInfo(MessageId.Ref_TargetInvalid,
					@"Target invalid: {1}{0}{1}",
					@"Destino no válido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_FinalPuncUnexpected,
					@"Unexpected final punctuation: {1}{0}{1}",
					@"Puntuación final inesperada: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_IsolatedChapNumUnexpected,
					@"Unexpected isolated chapter number",
					@"Inesperado número de capítulo aislado",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_IsolatedChapNumUnexpected,
					@"Unexpected isolated chapter number: {1}{0}{1}",
					@"Inesperado número de capítulo aislado: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_SpaceBetweenBkAndChapUnexpected,
					@"Unexpected space between book and chapter",
					@"Espacio inesperada entre el libro y el capítulo",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_VerseOutOfOrder,
					@"Verse out of order: {1}{0}{1}",
					@"Versículo fuera de orden: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_VerseRepeated,
					@"Verse repeated: {1}{0}{1}",
					@"Versículo repetido: {1}{0}{1}",
					@"",
					@"",
					@"",
					@"",
					@"",
					@"",
					@""),

				new CheckingMessageInfo(MessageId.Ref_BookAfterBkSepMissing,
					@"Missing book after book separator",
					@"Falta libro después de separador de libro",
					@"",
					@"Livre manquant après séparateur de livre",
					@"Livro faltando após separador de livro",
					@"",
					@"在书卷分隔符之后没有书卷",
					@"書卷分隔符之後沒有書卷",
					@"Kehilangan kitab setelah pemisah kitab"),

				new CheckingMessageInfo(MessageId.Ref_XtRefMissing,
					@"Missing reference in \xt",
					@"Falta referencia en \xt",
					@"Fehlender Verweis in \xt",
					@"Référence manquante dans \xt",
					@"Referência faltando em \xt",
					@"Отсутствуют ссылки в \xt",
					@"在 \xt 没有参照",
					@"在 \xt 沒有參照",
					@"Kehilangan referensi dalam \xt"),

				new CheckingMessageInfo(MessageId.Ref_Missing,
					@"Reference missing in body",
					@"",
					@"",
					@"",
					@"Referência faltando no corpo do texto",
					@"",
					@"在正文找不到参照",
					@"在正文找不到參照",
					@""),

				new CheckingMessageInfo(MessageId.Ref_BookAfterChapSepUnexpected,
					@"Unexpected book after chapter separator",
					@"Libro inesperado después del separador de capítulo",
					@"",
					@"Livre inattendu après séparateur de chapitre",
					@"Livro inesperado após separador de livro",
					@"",
					@"章分隔符之后出现未预期的书卷",
					@"章分隔符之後出現未預期的書卷",
					@"Kitab yang tidak diharapkan setelah pemisah pasal"),
			};
			// SelectMany flattens the rows into one helper per string, keeping table order. Empty
			// strings are skipped because an empty pattern matches every message, and Find would
			// then return that row's category for any denial not matched earlier. For example, a
			// row with nine strings of which three are empty produces six helpers, all carrying
			// that row's ErrorType.
			return messageDenialMigrationData.SelectMany(mi => mi.Messages.Where(m => !string.IsNullOrEmpty(m)),
				(mi, m) => new MessageMappingHelper(m, mi.ErrorType)).ToList();
		}

		/// <summary>
		/// Turns one message text into a pattern. The whole text is escaped so it is matched
		/// literally, and then each escaped placeholder is replaced by ".*". For "Invalid or
		/// unknown character: {0}", Regex.Escape gives "Invalid\ or\ unknown\ character:\ \{0}",
		/// and the replacement yields "Invalid\ or\ unknown\ character:\ .*", which matches
		/// "Invalid or unknown character: x".
		/// </summary>
		private static string CreateMessageRegex(string message)
		{
			// Escaping must come first, because replacing placeholders before escaping would
			// escape the ".*" as well. In "Character style \{0} not closed", the literal backslash
			// becomes "\\" and "{0}" becomes "\{0}". Only that last part is replaced, which leaves
			// "\\.*": a literal backslash followed by anything.
			return parameterReplacer.Replace(Regex.Escape(message), @".*");
		}

		/// <summary>
		/// Matches one escaped placeholder: a backslash, "{", exactly one digit, an optional
		/// backslash, then "}". Regex.Escape escapes "{" but not "}", so "{0}" arrives as "\{0}",
		/// and the optional backslash also accepts "\{0\}". A two-digit placeholder such as {10}
		/// would not match; the table uses only {0} to {3}. This compiled instance is static and
		/// shared by every call.
		/// </summary>
		private static readonly Regex parameterReplacer = new Regex(@"(\\\{\d\\?\})", RegexOptions.Compiled);

		/// <summary>
		/// Pairs one compiled pattern with the category it stands for. Migrate tests messages with
		/// Regex.IsMatch and uses ErrorType.ToString() as the denial key for the first helper that
		/// matches.
		/// </summary>
		private sealed class MessageMappingHelper
		{
			/// <summary>
			/// Built from one message text by CreateMessageRegex. It has no anchors, so it matches
			/// the text anywhere inside a longer message.
			/// </summary>
			public readonly Regex Regex;
			/// <summary>
			/// The same category is shared by every helper made from one table row.
			/// </summary>
			public readonly Enum<MessageId> ErrorType;

			/// <summary>
			/// Each call compiles a new Regex, so building helpers for the whole table does real
			/// compilation work each time the list is created.
			/// </summary>
			public MessageMappingHelper(string message, Enum<MessageId> errorType)
			{
				// The pattern comes from CreateMessageRegex. Compiling it trades a slower
				// construction for faster IsMatch calls across all the denials of a project.
				Regex = new Regex(CreateMessageRegex(message), RegexOptions.Compiled);
				// Copied from the table row, so several helpers with different patterns can carry
				// the same category.
				ErrorType = errorType;
			}

			#region Overrides of Object
			/// <summary>
			/// Gives a readable form, so the list shows each category next to its pattern when
			/// inspected.
			/// </summary>
			public override string ToString()
			{
				// Regex.ToString returns the pattern string. For example, a helper for
				// CV_VerseEmpty built from "Empty verse" reads roughly as the category, " - ", and
				// then "Empty\ verse".
				return ErrorType + @" - " + Regex;
			}
			#endregion
		}
		#endregion

		/// <summary>
		/// Holds one table row: a category and the message strings that should map to it. Only
		/// CreateMessageMappingData reads it, flattening the row into MessageMappingHelper objects.
		/// </summary>
		private sealed class CheckingMessageInfo
		{
			/// <summary>
			/// The category that every string in this row maps to.
			/// </summary>
			public readonly Enum<MessageId> ErrorType;
			/// <summary>
			/// May contain empty strings for wordings that are not present. These are filtered out
			/// only when helpers are built.
			/// </summary>
			public readonly List<string> Messages;

			/// <summary>
			/// Because the strings are taken as params, each row lists its texts directly, and any
			/// count is accepted. A row with no strings at all would yield no helpers.
			/// </summary>
			public CheckingMessageInfo(Enum<MessageId> errorType, params string[] messages)
			{
				// Stored as given, so several rows may share one category.
				ErrorType = errorType;
				// Copies the argument array into a list. Empty strings are kept here and skipped
				// later, when CreateMessageMappingData builds the helpers.
				Messages = messages.ToList();
			}
		}
	}
}
