using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;

namespace Paratext.Marble
{
    /// <summary>
    /// One enhanced resource may have many media files. This class knows how media codes are assigned
    /// to media files named with an ID like 1CH_07_119.mp4, and provides accessors to get from a code to the path
    /// to the version of the media file in the given language.
    /// </summary>
    public static class MarbleImageData
    {
        /// <summary>
        /// This is basically shorthand for Dictionary{string, string}, but allowing us to attach XML serialization attributes
        /// Note that the serialization does not become part of the API, since we have custom serialization code
        /// </summary>
        [Serializable]
        public class BibleImages
        {
            // Image ID to image data, e.g., "1CH_07_119"
            private readonly Dictionary<string, BibleImage> idToImageData = new Dictionary<string, BibleImage>();

            // List of format GEN_03_001-GEN_03_010 to image ID(s) in that order
            private readonly List<ImageRefRange> imageRanges = new List<ImageRefRange>();

            /// <summary>
            /// Images feeds the old-ID lookup, the video language set and CombineWith. Its setter
            /// is private, so only this class replaces the array.
            /// </summary>
            [XmlElement("BibleImage", Form = XmlSchemaForm.Unqualified)]
            public BibleImage[] Images
            {
                get; 
                private set; 
            }

            /// <summary>
            /// The images described in the files (BibleImage elements anywhere in them), indexed by id and by the
            /// references they illustrate (each "start-end" or single reference, as BBBCCCVVV or like GEN_03_001).
            /// </summary>
            public static BibleImages Load(IEnumerable<string> files)
            {
                var serializer = new XmlSerializer(typeof(BibleImage), new XmlRootAttribute("BibleImage"));
                var images = new BibleImages { Images = files.SelectMany(f => System.Xml.Linq.XDocument.Load(f).Descendants("BibleImage"))
                    .Select(e => (BibleImage)serializer.Deserialize(e.CreateReader())).ToArray() };
                foreach (BibleImage image in images.Images)
                {
                    images.idToImageData[image.Id] = image;
                    foreach (string reference in image.References ?? new List<string>())
                    {
                        string[] ends = reference.Split('-');
                        images.imageRanges.Add(new ImageRefRange(image, ParseRef(ends[0]), ParseRef(ends[ends.Length - 1])));
                    }
                }
                return images;
            }

            private static int ParseRef(string reference)
            {
                if (int.TryParse(reference, out int bbbcccvvv))
                    return bbbcccvvv;
                string[] parts = reference.Split('_');
                return new VerseRef(Canon.BookIdToNumber(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), ScrVers.Original).BBBCCCVVV;
            }

            /// <summary>
            /// Find the image data for the given ID.
            /// </summary>
            public BibleImage GetFromId(string imageId)
            {
                // Returns null when the ID is not indexed. A null imageId throws, because
                // Dictionary.TryGetValue rejects null keys.
                BibleImage imageData;
                return idToImageData.TryGetValue(imageId, out imageData) ? imageData : null;
            }

            /// <summary>
            /// This map is built on first use and is not serialized, so after loading it is rebuilt
            /// on the next call.
            /// </summary>
            [NonSerialized]
            private Dictionary<string, BibleImage> oldIdToImageData;

            /// <summary>
            /// Find the image data for the given Old ID (i.e., an ID that was not in this object's index).
            /// </summary>
            public BibleImage GetWithOldId(string imageId)
            {
                BibleImage imageData;
                // The lock makes only one thread build the map. Other threads wait until it is
                // complete.
                lock (idToImageData)
                {
                    if (oldIdToImageData == null)
                    {
                        oldIdToImageData = new Dictionary<string, BibleImage>(idToImageData.Count);
                        // Images without an OriginalFileName are skipped. The key drops the
                        // extension, so "x.mp4" is stored as "x". A later image with the same key
                        // overwrites an earlier one.
                        foreach (var image in Images.Where(i => !string.IsNullOrEmpty(i.OriginalFileName)))
                        {
                            oldIdToImageData[Path.GetFileNameWithoutExtension(image.OriginalFileName)] = image;
                        }
                    }
                }

                return oldIdToImageData.TryGetValue(imageId, out imageData) ? imageData : null;
            }

            /// <summary>
            /// Get the IDs of all images applicable in the given range along with the start and end refs.
            /// Will return at most one RefRangeImage with the exact given start/end refs because this level
            /// does not look in to bigger/smaller ranges, since multimedia file IDs are unique, which means
            /// an image / video should appear exactly once for a book for example, so if we combined
            /// multiple levels, we would get a bunch of duplicates. This level specifically is intended for
            /// when the user selects multiple verses to show all multimedia applicable in that range.
            /// </summary>
            public IEnumerable<RefRangeImageList> GetForReferenceRange(VerseRef startRef, VerseRef endRef)
            {
                return GetForReferenceRangeInternal(startRef, endRef, image => true);
            }

            /// <summary>
            /// Get the IDs of all videos applicable in the given range along with the start and end refs,
            /// filtered to only grab videos in the very first video language in the project. We say "the
            /// project's videos", but specifically what we are doing is this:
            /// 1. Get all animations.
            /// 2. Get the distinct video language codes for these animations. 
            /// 3. For each ID:
            /// 3.1. Filter the video language codes to only be ones matching that ID.
            /// 3.2. If the first language in VideoLanguagesPriorityChooser.DesiredVideoLanguages is
            /// in these animation video languages, use that. Otherwise, use the next language in the list
            /// available for this ID.
            /// 3.3. Remove items from the returned candidates list that are not in this video language.
            /// 
            /// IDs are guaranteed to not match different videos across languages. IDs always match
            /// the same video regardless of the language.
            /// </summary>
            public IEnumerable<RefRangeImageList> GetForReferenceRange(
                MarbleScrText enhancedResource, VerseRef startRef, VerseRef endRef)
            {
                // The distinct non-null video languages are computed from Images once and then
                // cached for later calls.
                if (lumoProjectVideoLanguages == null)
                {
                    lumoProjectVideoLanguages = new HashSet<string>(
                        Images.Where(i => i.VideoLanguage != null).Select(i => i.VideoLanguage).Distinct());
                }

                var bestLanguage = MarbleDataAccess.GetBestVideoLanguage(enhancedResource,
                    lumoProjectVideoLanguages, true);

                // Only images whose VideoLanguage equals bestLanguage pass the filter.
                return GetForReferenceRangeInternal(startRef, endRef,
                    image => image.VideoLanguage == bestLanguage);
            }

            /// <summary>
            /// The ID index and range list describe the previous image set, so both are emptied.
            /// BibleImage does not override Equals, so Union removes only repeated references. Two
            /// objects with the same Id both remain.
            /// </summary>
            public void CombineWith(BibleImages otherMedia)
            {
                idToImageData.Clear();
                imageRanges.Clear();
                Images = Images.Union(otherMedia.Images).ToArray();
                oldIdToImageData = null;
                lumoProjectVideoLanguages = null;
            }

            // *** Private methods and classes ***

            private IEnumerable<RefRangeImageList> GetForReferenceRangeInternal(VerseRef startRef, VerseRef endRef,
                Func<BibleImage, bool> languageFilter)
            {
                // VerseRef is a struct, so this changes only the local copies. Both ends are
                // compared as Original-versification BBBCCCVVV numbers.
                if (startRef.Versification != ScrVers.Original)
                    startRef.ChangeVersification(ScrVers.Original);
                if (endRef.Versification != ScrVers.Original)
                    endRef.ChangeVersification(ScrVers.Original);

                List<RefRangeImageList> retVal = new List<RefRangeImageList>();
                var startRefBBBCCCVVV = startRef.BBBCCCVVV;
                // A bridged end reference counts up to its last verse. For example, GEN 3:5-7
                // gives 1003007 (book 1 × 1000000 + chapter 3 × 1000 + verse 7).
                var lastEndRefBBBCCCVVV = endRef.AllVerses(true).Last().BBBCCCVVV;
                foreach (ImageRefRange imageRange in imageRanges)
                {
                    // Ranges outside the query, or rejected by the language filter, are skipped.
                    if (!imageRange.OverlapsWith(startRefBBBCCCVVV, lastEndRefBBBCCCVVV) ||
                        !languageFilter(imageRange.ImageData))
                        continue;

                    // There is one result entry per distinct StartRef/EndRef pair. Images sharing
                    // the exact same range are grouped into it.
                    var existingRangeImages = retVal.Find(
                        rril => rril.StartRef == imageRange.StartRef && rril.EndRef == imageRange.EndRef);

                    if (existingRangeImages != null)
                    {
                        // An image already listed for that range is not added twice.
                        if (!existingRangeImages.MetaDataList.Contains(imageRange.ImageData))
                            existingRangeImages.MetaDataList.Add(imageRange.ImageData);
                    }
                    else
                    {
                        retVal.Add(new RefRangeImageList(
                            imageRange.StartRef,
                            imageRange.EndRef,
                            imageRange.ImageData));
                    }
                }
                // Entries appear in the order of imageRanges. The list is empty when nothing
                // overlaps.
                return retVal;
            }

            /// <summary>
            /// This cache is not serialized. It is filled on the first language-filtered lookup.
            /// </summary>
            [NonSerialized]
            private HashSet<string> lumoProjectVideoLanguages;

            /// <summary>
            /// StartRef and EndRef are BBBCCCVVV integers and are compared numerically. For
            /// example, GEN 3:1 is 1003001.
            /// </summary>
            private sealed class ImageRefRange
            {
                public readonly int StartRef;
                public readonly int EndRef;
                public readonly BibleImage ImageData;

                public ImageRefRange(BibleImage imageData, int startRef, int endRef)
                {
                    ImageData = imageData;
                    StartRef = startRef;
                    EndRef = endRef;
                }

                /// <summary>
                /// Returns true iff the given range overlaps with this one
                /// </summary>
                public bool OverlapsWith(int otherStartRef, int otherEndRef)
                {
                    // Both ends are inclusive. A stored range 1003001-1003010 overlaps a query of
                    // 1003010-1003012 but not one of 1003011-1003012.
                    return otherStartRef <= EndRef && !(otherEndRef < StartRef);
                }

                public override string ToString()
                {
                    // Produces text such as "1003001-1003010: GEN_03_001".
                    return StartRef + "-" + EndRef + ": " + ImageData.Id;
                }
            }
        }

        [Serializable]
        public class BibleImage
        {
            private const string bibleBrainArgs = "v=4&key=BIBLE_BRAIN_API_KEY";

            /// <summary>
            /// Name/file name of the file - Will always be in the form of GEN_01_002 or 1CH_03_010
            /// </summary>
            [XmlAttribute] public string Id;

            /// <summary>Type of multimedia (Ex. videos, pictures, etc.)</summary>
            [XmlAttribute("Type")]
            public string MediaType;

            [XmlAttribute]
            public string VideoLanguage;
            [XmlElement("Collection")] public string Collection;

            /// <summary>Path to the media, this is dependent on where the file is hosted, there are only two we will be using at the moment (Amazon S3 and BibleBrain)</summary>
            [XmlElement("Path")]
            public string Path;

            /// <summary>File name of the media on Amazon's s3 server.</summary>
            [XmlElement("FileName")]
            public string FileName;

            [XmlElement("OriginalFileName")] public string OriginalFileName;
            [XmlElement("Format")] public string Format;
            [XmlElement] public string Authors;
            [XmlElement("DateTime")] public string DateTime;
            [XmlElement] public string Copyright;

            [XmlArrayItem("Definition")]
            public List<ImageDefinition> Definitions;

            [XmlArrayItem("ThematicLink")]
            public List<string> ThematicLinks;
            [XmlArrayItem("Reference")] public List<string> References;

            [XmlElement] public string Width;
            [XmlElement] public string Height;
            [XmlElement("ResolutionHorizontal")] public int ResolutionHorizontal;
            [XmlElement("ResolutionVertical")] public int ResolutionVertical;

            public bool IsOnLine
            {
                get
                {
                    // Format is tested for MP4, while MediaType is tested for M3U8.
                    return Format == "MP4" || MediaType == "M3U8";
                }
            }

            public string GetUrl(string languageId)
            {
                // For MP4, the URL uses the best localized definition's language folder and file
                // name. With no definition, it falls back to the en folder and FileName.
                if (Format == "MP4")
                {
                    var bestDefintion = GetBestDefinition(languageId);
                    return bestDefintion != null ?
                        "https://media-cdn.example/" +
                            Path + "/" + bestDefintion.LanguageCode + "/" + bestDefintion.LocalizedFileName :
                        "https://media-cdn.example/" + Path + "/en/" + FileName;
                }

                // Every non-MP4 format is built as a Bible Brain fileset URL, with bibleBrainArgs
                // as the query string.
                return "https://4.dbt.io/api/bible/filesets/" + Path + "/" + FileName + "?" + bibleBrainArgs;
            }

            public ImageDefinition GetBestDefinition(string languageId)
            {
                // Chooses among Definitions by LanguageCode. GetUrl handles a null result.
                return NetLoc.Localizer.GetBestLocalization(Definitions, languageId, d => d.LanguageCode);
            }
        }

        [Serializable]
        public class ImageDefinition
        {
            [XmlAttribute("LanguageCode")]
            public string LanguageCode;

            [XmlElement] public string Title;
            [XmlElement] public string Subject;
            [XmlElement] public string Description;

            /// <summary>File name of the file- Will always be in the form of GEN_01_002 or 1CH_03_010 for picture files.</summary>
            [XmlElement] public string LocalizedFileName;
            [XmlElement] public string Tags;
        }

        /// <summary>
        /// This is basically shorthand for a List<string>, but allowing us to attach XML serialization attributes
        /// </summary>
        [Serializable]
        public class BibleImageKeywords
        {
            [XmlAttribute("LanguageCode")]
            public string LanguageCode;

            [XmlArrayItem("Keyword")]
            public List<string> Keywords;
        }
    }
}
