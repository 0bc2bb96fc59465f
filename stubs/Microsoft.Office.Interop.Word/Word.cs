// Stand-in for Microsoft Word's interop assembly. Word is a host program and is not rebuilt: this
// keeps the members the diploma printing calls so that the program runs. Find and replace does
// nothing, and SaveAs writes the opened document unchanged to the target file.
namespace Microsoft.Office.Interop.Word
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Each read gives a new one-item list holding an empty range, whereas Word gives the ranges of
    /// the opened document's stories.
    /// </summary>
    public enum WdReplace
    {
        wdReplaceAll = 2
    }

    public enum WdSaveFormat
    {
        wdFormatPDF = 17
    }

    public class Application
    {
        public Application()
        {
            Documents = new Documents();
        }

        public Documents Documents { get; private set; }

        public void Quit(object saveChanges, object originalFormat, object routeDocument)
        {
        }
    }

    public class Documents
    {
        public Document Open(string fileName)
        {
            return new Document { FullName = fileName };
        }
    }

    public class Document
    {
        public string FullName { get; set; }

        public IEnumerable StoryRanges
        {
            get { return new List<Range> { new Range() }; }
        }

        public void Activate()
        {
        }

        public void SaveAs(object fileName, object fileFormat, params object[] options)
        {
            File.Copy(FullName, (string)fileName, true);
        }

        public void Close(object saveChanges, object originalFormat, object routeDocument)
        {
        }
    }

    public class Range
    {
        public Range()
        {
            Find = new Find();
        }

        public Find Find { get; private set; }
    }

    public class Find
    {
        public Find()
        {
            Replacement = new Replacement();
        }

        public string Text { get; set; }

        public Replacement Replacement { get; private set; }

        public bool Execute(ref object findText, ref object matchCase, ref object matchWholeWord, ref object matchWildcards,
            ref object matchSoundsLike, ref object matchAllWordForms, ref object forward, ref object wrap, ref object format,
            ref object replaceWith, ref object replace, ref object matchKashida, ref object matchDiacritics,
            ref object matchAlefHamza, ref object matchControl)
        {
            // Always false, since no text is searched; Word returns true when the text is found.
            return false;
        }
    }

    public class Replacement
    {
        public string Text { get; set; }
    }
}
