/*
 * Creates XmlReader and XmlWriter instances over streams from two shared settings objects built
 * once in the static constructor, with no character checking, comments and whitespace skipped on
 * read, and no indentation or declaration on write.
 */
using System.Xml;
using System.IO;

namespace GalraLio.Karvonite
{
    internal static class XmlManager
    {
        static XmlReaderSettings readerSettings;
        static XmlWriterSettings writerSettings;

        static XmlManager()
        {
            readerSettings = new XmlReaderSettings();
            readerSettings.CheckCharacters = false;
            // Fragment conformance lets input and output have several top-level elements or none.
            readerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            readerSettings.IgnoreComments = true;
            readerSettings.IgnoreWhitespace = true;
            readerSettings.ValidationType = ValidationType.None;

            writerSettings = new XmlWriterSettings();
            writerSettings.CheckCharacters = false;
            writerSettings.ConformanceLevel = ConformanceLevel.Fragment;
            writerSettings.Indent = false;
            writerSettings.OmitXmlDeclaration = true;
        }

        /// <summary>
        /// Closing the returned reader also closes input.
        /// </summary>
        internal static XmlReader CreateReader(Stream input)
        {
            return CreateReader(input, true);
        }

        internal static XmlReader CreateReader(Stream input, bool closeInput)
        {
            readerSettings.CloseInput = closeInput;
            return XmlReader.Create(input, readerSettings);
        }

        /// <summary>
        /// Closing the returned writer also closes output; pass false to the other overload to keep
        /// the stream open.
        /// </summary>
        internal static XmlWriter CreateWriter(Stream output)
        {
            return CreateWriter(output, true);
        }

        internal static XmlWriter CreateWriter(Stream output, bool closeOutput)
        {
            writerSettings.CloseOutput = closeOutput;
            return XmlWriter.Create(output, writerSettings);
        }
    }
}
