/*
 * Holds the metadata record of an object library and moves it to and from a stream as one XML
 * "Header" element whose values are attributes. One constructor builds a fresh header from an
 * ObjectSpace's model. The other reads a stored header and rejects it unless its version is "3.00"
 * and no transaction is flagged. Callers then draw ids from GetNextId, adjust the index position,
 * object count and transaction flag, and save the result with Write.
 */
using GalraLio.Karvonite;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Xml;

namespace GalraLio.Karvonite
{
    internal sealed class ObjectLibraryHeader
    {
        // Fields
        private int evolution;
        private int idGenerator;
        private long indexPosition;
        private Guid modelGuid;
        private int objectCount;
        private bool transactionActive;
        /// <summary>
        /// The stream constructor overwrites this default with the stored attribute.
        /// </summary>
        private string version = "3.00";

        #region Constructors
        /// <summary>
        /// Only evolution and model guid come from the model; the id counter, index position and
        /// object count start at zero and the transaction flag at false.
        /// </summary>
        internal ObjectLibraryHeader(ObjectSpace objectSpace)
        {
            evolution = objectSpace.Model.Evolution;
            modelGuid = objectSpace.Model.Guid;
        }

        internal ObjectLibraryHeader(Stream input)
        {
            XmlReader reader = XmlManager.CreateReader(input, false);

            using (reader)
            {
                reader.MoveToContent();
                evolution = XmlConvert.ToInt32(reader.GetAttribute("Evolution"));
                idGenerator = XmlConvert.ToInt32(reader.GetAttribute("IdGenerator"));
                indexPosition = XmlConvert.ToInt64(reader.GetAttribute("IndexPosition"));
                modelGuid = XmlConvert.ToGuid(reader.GetAttribute("ModelGuid"));
                objectCount = XmlConvert.ToInt32(reader.GetAttribute("ObjectCount"));
                transactionActive = XmlConvert.ToBoolean(reader.GetAttribute("TransactionActive"));
                version = reader.GetAttribute("Version");
            }

            // A missing Version attribute leaves version null, which also fails this check.
            if (version != "3.00") { throw new ObjectLibraryException("Version error."); }
            // Loading fails whenever the stored flag is true, so a header written with
            // TransactionActive set cannot be reopened.
            if (transactionActive) { throw new ObjectLibraryException("Limbo transaction found."); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Increments before returning, so a fresh header hands out 1, then 2; Write stores the
        /// counter as IdGenerator.
        /// </summary>
        internal int GetNextId() { ++idGenerator; return idGenerator; }
        internal void Write(Stream output)
        {
            XmlWriter writer = XmlManager.CreateWriter(output, false);

            using (writer)
            {
                // Attribute names must match those the stream constructor looks up by name; their
                // order here is free.
                writer.WriteStartElement("Header");
                writer.WriteAttributeString("Evolution", XmlConvert.ToString(this.Evolution));
                writer.WriteAttributeString("IdGenerator", XmlConvert.ToString(this.IdGenerator));
                writer.WriteAttributeString("IndexPosition", XmlConvert.ToString(this.IndexPosition));
                writer.WriteAttributeString("TransactionActive", XmlConvert.ToString(this.TransactionActive));
                writer.WriteAttributeString("ModelGuid", XmlConvert.ToString(this.ModelGuid));
                writer.WriteAttributeString("ObjectCount", XmlConvert.ToString(this.ObjectCount));
                writer.WriteAttributeString("Version", this.Version);
                writer.WriteEndElement();
                writer.Flush();
            }
        }
        #endregion

        #region Properties
        internal int Evolution { get { return evolution; } }
        internal int IdGenerator { get { return idGenerator; } }
        internal long IndexPosition { get { return indexPosition; } set { indexPosition = value; } }
        internal Guid ModelGuid { get { return modelGuid; } }
        internal int ObjectCount
        {
            get { return objectCount; }
            set { objectCount = value; }
        }
        internal bool TransactionActive
        {
            get { return transactionActive; }
            set { transactionActive = value; }
        }
        internal string Version { get { return version; } }
        #endregion
    }
}
