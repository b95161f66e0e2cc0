using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace Autodesk.Consulting.C3D.ExportForConstruction
{
    /// <summary>
    /// Represents the xml node structure of the XML document.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("Drawing")]
    public class DrawingExport
    {
        /// <summary>
        /// DrawingName is the key that Delete_XMLNode and Select_XMLNode look up by the string
        /// "DrawingName" through reflection. Renaming this property makes those lookups find
        /// nothing, with no error.
        /// </summary>
        [XmlAttribute]
        public string DrawingName { get; set; }
        public string CurrentCorridor { get; set; }
        public string CurrentSite { get; set; }
        public bool UseExistingAutoCADLayer { get; set; }
        public string AutoCADLayer { get; set; }
        public bool JoinAutoCADPolylines { get; set; }
        public bool SaveNewDrawing { get; set; }
        public string SaveNewDrawingName { get; set; }
        public bool Export2DDrawing { get; set; }
        public bool OpenDrawing { get; set; }
        public List<XMLCorridor> Corridors { get; set; }
        public List<XMLSite> Sites { get; set; }
    }
    [System.Xml.Serialization.XmlRoot("Corridor")]
    public class XMLCorridor
    {
        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// Each list item is written as its own &lt;FeatureLine&gt; element directly under
        /// &lt;Corridor&gt;, with no wrapping list element.
        /// </summary>
        [XmlElement("FeatureLine")]
        public List<string> FeatureLine
        {
            get;
            set;
        }
    }
    [System.Xml.Serialization.XmlRoot("Site")]
    public class XMLSite
    {
        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }
        [XmlElement("FeatureLine")]
        public List<string> FeatureLine
        {
            get;
            set;
        }
    }

    public static class XMLUtils
    {

        public static Document oDocument => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        /// <summary>
        /// The file sits in the folder of the active drawing, so the path changes whenever another
        /// document becomes active.
        /// </summary>
        public static string xmlFile => Path.GetDirectoryName(oDocument.Name) + @"\ExportForConstruction.xml";
        public static List<DrawingExport> dwgs = new List<DrawingExport>();
        public static DrawingExport dwg = new DrawingExport();

        /// <summary>
        /// Each call appends a new entry to dwgs and does not remove an earlier one for the same
        /// drawing. The entry is keyed by the active document's full name.
        /// </summary>
        internal static void InitialiseObject()
        {
            dwg = new DrawingExport();
            dwg.DrawingName = oDocument.Name;
            dwg.CurrentCorridor = "Test";
            dwg.CurrentSite = "Site1";
            dwg.UseExistingAutoCADLayer = false;
            dwg.AutoCADLayer = "0";
            dwg.JoinAutoCADPolylines = true;
            dwg.SaveNewDrawing = true;
            dwg.SaveNewDrawingName = "";
            dwg.Export2DDrawing = true;
            dwg.OpenDrawing = false;
            dwg.Corridors = new List<XMLCorridor>();
            dwg.Sites = new List<XMLSite>();
            foreach (XMLCorridor corridor in dwg.Corridors)
            {
                if (corridor.FeatureLine == null) corridor.FeatureLine = new List<string>();
            }
            foreach (XMLSite site in dwg.Sites)
            {
                if (site.FeatureLine == null) site.FeatureLine = new List<string>();
            }
            dwgs.Add(dwg);
        }

        #region XML
        internal static void CreateXMLFile(string xmlfile, string xmlRootNode)
        {
            // The file is written only when it is absent, so an existing file is never overwritten
            // here. A new file holds just an empty root element.
            if (!File.Exists(xmlFile))
            {
                XmlTextWriter textWriter = new XmlTextWriter(xmlFile, Encoding.UTF8);
                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartDocument();
                textWriter.WriteStartElement(xmlRootNode);
                textWriter.WriteEndElement();
                textWriter.WriteEndDocument();
                textWriter.Close();
            }
        }

        public static void UpdateXMLFileContents(ComboBox cmbCorridors, ComboBox cmbSites, DrawingExport dwg)
        {
            // Write the serialised List<DrawingExport> to the xml file

            XmlSerializer serializer = new XmlSerializer(typeof(List<DrawingExport>));
            StreamWriter writer;

            // When the file does not exist yet, dwgs is written as it stands, so dwg must already
            // be in it. Only the first entry with the active document's name is removed before dwg
            // is added.
            if (File.Exists(xmlFile))
            {
                // Delete the existing node so there is only one object in the List<DrawingExport>
                string propertyName = "DrawingName";
                string value = oDocument.Name;
                Delete_XMLNode(ref dwgs, propertyName, value);
                // Add the DrawingExport object to the List<DrawingExport>
                dwgs.Add(dwg);
            }

            // Update xml file with serialised List<DrawingExport>
            writer = new StreamWriter(xmlFile, false);
            // The writer was opened with append false, so the whole file is replaced by the
            // current dwgs.
            serializer.Serialize(writer, dwgs);
            writer.Close();
        }

        public static void ReadXMLFileContents()
        {
            // Read the serialised List<DrawingExport> from the xml file

            XmlSerializer serializer = new XmlSerializer(typeof(List<DrawingExport>));
            StreamReader reader = new StreamReader(xmlFile);
            // This replaces dwgs entirely and leaves the static dwg untouched. The file must
            // already exist, or the reader throws.
            dwgs = (List<DrawingExport>)serializer.Deserialize(reader);
            reader.Close();
        }

        /// <summary>
        /// Add a node to an existing xmlFile with a new node and corresponding node value.
        /// </summary>
        /// <param name="xmlFile">The XML file the node is added to.</param>
        /// <param name="nodeRoot">The XML element node.</param>
        internal static void AddNodeToXMLFile(string xmlFile, string nodeRoot, string newNode, string newNodeValue)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the file loads.
            xmlDoc.XmlResolver = null;

            // load the xml document
            xmlDoc.Load(xmlFile);
            // Create the new element node in the XmlDocument
            XmlNode dwgNode = xmlDoc.CreateElement(newNode);

            // Set text for this element node
            dwgNode.InnerText = newNodeValue;

            // Append the new node to the document element
            xmlDoc.DocumentElement.AppendChild(dwgNode);
            // Save the XML file
            xmlDoc.Save(xmlFile);
        }
        /// <summary>
        /// Remove a node from XML file that matches the provided criteria.
        /// </summary>
        /// <param name="xmlFile">The XML file containing data to be removed from.</param>
        /// <param name="nodeRoot">The XML element node.</param>
        /// <param name="node">The value of the element node.</param>
        /// <param name="nodeValue">The value of the element node.</param>
        internal static void RemoveNodeFromXMLFile(string xmlFile, string nodeRoot, string node, string nodeValue)
        {
            // Only the first matching node is removed, and the loop stops there. Every node
            // matched by nodeRoot must have a child named by node, because a missing child throws
            // when its text is read.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            // load the xml document
            xmlDoc.Load(xmlFile);

            // get a list of matches from the Xpath query
            foreach (XmlNode simNode in xmlDoc.SelectNodes(nodeRoot))
            {
                // if the node with the name/value matches the desired value then remove it
                if (simNode.SelectSingleNode(node).InnerText == nodeValue)
                {
                    // i.e. Remove <FeatureLine>value</FeatureLine> from xml file
                    simNode.ParentNode.RemoveChild(simNode);
                    xmlDoc.Save(xmlFile);
                    break;
                }
                xmlDoc.Save(xmlFile);
            }

            xmlDoc.Save(xmlFile);
        }

        internal static void RemoveNodeFromXMLFile(string xmlFile, string nodeRoot, string node)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            // load the xml document
            xmlDoc.Load(xmlFile);

            // get a list of matches from the Xpath query
            foreach (XmlNode simNode in xmlDoc.SelectNodes(nodeRoot + "/" + node))
            {
                // i.e. Remove <Corridor>value</Corridor> from xml file
                simNode.ParentNode.RemoveChild(simNode);
                // save the document
                xmlDoc.Save(xmlFile);
            }

            xmlDoc.Save(xmlFile);
        }

        /// <summary>
        /// Returns the text of the first match, or "" when nothing matches. An empty element also
        /// gives "", so the two cases cannot be told apart.
        /// </summary>
        internal static string GetValueFromNode(string xmlFile, string nodeRoot, string node)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            xmlDoc.Load(xmlFile);

            foreach (XmlNode simNode in xmlDoc.SelectNodes(nodeRoot + "/" + node))
            {

                return simNode.InnerText;
            }
            return "";
        }

        /// <summary>
        /// The token is compared in upper case, so only ModelName text stored in upper case can
        /// match. A match only stops the search.
        /// </summary>
        internal static void SubstituteAliasForModelName(string token)
        {

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            // load the xml document
            xmlDoc.Load(xmlFile);

            // get a list of matches from the Xpath query
            foreach (XmlNode simNode in xmlDoc.SelectNodes("MXSubgradeModeller/TriModel"))
            {
                // if the node "<ModelName>" matches the token the search stops
                if (simNode.SelectSingleNode("ModelName").InnerText == token.ToUpper())
                {
                    return;
                }
            }

        }

        /// <summary>
        /// Delete an object (node) from a List of object with some criteria
        /// </summary>
        /// <returns>void</returns>

        internal static void Delete_XMLNode(ref List<DrawingExport> dwgs, string propertyName, string value)
        {
            // Removing from dwgs inside this foreach works only because the method returns right
            // away. Going on with the loop after Remove would throw InvalidOperationException.
            // Only the first match is removed. A property that is not a string makes the cast
            // throw.
            foreach (DrawingExport dwg in dwgs)
            {
                PropertyInfo propInfo = dwg.GetType().GetProperty(propertyName);
                if (propInfo != null)
                {
                    if (value == (string)propInfo.GetValue(dwg, null))
                    {
                        dwgs.Remove(dwg);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Select an object (node) from a List of object with some criteria
        /// </summary>
        /// <returns>DrawingExport</returns>

        internal static DrawingExport Select_XMLNode(ref List<DrawingExport> dwgs, string propertyName, string value)
        {
            // Returns the first entry whose named property equals value, or null when none does or
            // the property does not exist.
            foreach (DrawingExport dwg in dwgs)
            {
                PropertyInfo propInfo = dwg.GetType().GetProperty(propertyName);
                if (propInfo != null)
                {
                    if (value == (string)propInfo.GetValue(dwg, null))
                    {
                        return dwg;
                    }
                }
            }
            return null;
        }

        #endregion
    }

}
