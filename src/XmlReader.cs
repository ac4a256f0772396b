/*
 * Loads a catalogue of keywords, checks and definitions from an XML string held in
 * CheckerResources and answers lookups on it. The constructor parses that string once and builds
 * one nested Keyword, Check or Definition object per matching element, each of which reads its own
 * attributes and child elements. This class adds to the three lists only in the constructor. The
 * lookup methods scan the lists in order and return the first match by exact, case-sensitive name
 * or by ID. TxtReader uses GetKeywordByName to decide which tokens of a text are sections or
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using System.Linq;
using System.ComponentModel;

namespace Vector.FileEditors.LINConsistencyChecker
{
     public class XmlReader
     {
          private List<Keyword> keywords = new List<Keyword>();
          private List<Check> checks = new List<Check>();
          private List<Definition> definitions = new List<Definition>();

          /// <summary>
          /// Each getter returns the live list, so a caller's changes affect every lookup.
          /// </summary>
          public List<Keyword> Keywords
          {
               get { return keywords; }
          }
          
          public List<Check> Checks
          {
               get { return checks; }
          }

          public List<Definition> Definitions
          {
               get { return definitions; }
          }

          /// <summary>
          /// Undefined is what a definition keeps when its DefinitionType attribute is missing or
          /// holds some other text.
          /// </summary>
          public enum DefinitionType
          {
               Undefined,
               List,
               Range,
          };

          /// <summary>
          /// Set by comparing attribute text with these member names; TxtReader acts only on
          /// Property and Section.
          /// </summary>
          public enum KeywordType
          {
              Undefined,
              Property,
              Section,
              Name,
          };

          /// <summary>
          /// The whole document is parsed before any list is filled; malformed XML makes the
          /// XPathDocument constructor throw, so no reader is created.
          /// </summary>
          public XmlReader()
          {
               string data = CheckerResources.Vector_LINConsistencyChecker_LINInfo;

               var reader = new StringReader(data);
               if (reader != null)
               {
                    var doc = new XPathDocument(reader);
                    if (doc != null)
                    {
                         var navigator = doc.CreateNavigator();
                         if (navigator != null)
                         {
                              // Paths starting with "//" find the elements at any depth, in
                              // document order, which is the order the lookups later scan.
                              var keywordNodes = navigator.Select("//Keyword");
                              if (keywordNodes != null)
                              {
                                   foreach (XPathNavigator keywordNode in keywordNodes)
                                   {
                                        keywords.Add(new Keyword(keywordNode));
                                   }
                              }

                              var checkerNodes = navigator.Select("//Check");
                              if (checkerNodes != null)
                              {
                                   foreach (XPathNavigator checkerNode in checkerNodes)
                                   {
                                        checks.Add(new Check(checkerNode));
                                   }
                              }

                              var definitionNodes = navigator.Select("//Definition");
                              if (definitionNodes != null)
                              {
                                   foreach (var definitionNode in definitionNodes)
                                   {
                                        definitions.Add(new Definition(definitionNode as XPathNavigator));
                                   }
                              }
                         }
                    }
               }
          }

          /// <summary>
          /// Returns a copy of the values of the first definition with that name, so changing the
          /// array does not alter the definition; null when no definition has the name.
          /// </summary>
          public string[] GetDefinitionListByName(string name)
          {
               Definition definition = Definitions.Where(x => x.Name == name).FirstOrDefault();
               if(definition != null)
               {
                    return definition.Values.ToArray();
               }

               return null;
          }

          /// <summary>
          /// Formats the values of the first definition with that name for display. A List gives
          /// them comma-separated, for example "1, 2, 3"; a Range gives "0 - 63" only when it has
          /// exactly two values; any other case, an unknown name included, gives an empty string.
          /// </summary>
          public string GetConstraintByName(string name)
          {
               string content = string.Empty;

               Definition definition = Definitions.Where(x => x.Name == name).FirstOrDefault();
               if (definition != null)
               {
                    if (definition.Type == DefinitionType.List)
                    {
                         // Both lookups pick the first definition with the name, so these elements
                         // belong to the same definition whose type was tested above.
                         var elements = GetDefinitionListByName(name);
                         foreach (var element in elements)
                         {
                              if (content.Length == 0)
                              {
                                   content += element;
                              }
                              else
                              {
                                   content += string.Format(", {0}", element);
                              }
                         }
                    }
                    else if (definition.Type == DefinitionType.Range)
                    {
                         var elements = GetDefinitionListByName(name);
                         if (elements.Length == 2)
                         {
                              content = string.Format("{0} - {1}", elements[0], elements[1]);
                         }
                    }
               }

               return content;
          }

          /// <summary>
          /// First check with that ID, or null; checks without an ID attribute carry -1, so asking
          /// for -1 returns the first of them.
          /// </summary>
          public Check GetCheckByID(int ID)
          {
               return checks.Where(x => x.CheckID == ID).FirstOrDefault();
          }

          /// <summary>
          /// Linear scan with ordinal, case-sensitive comparison; the first keyword with the name
          /// wins, and null means the name is unknown.
          /// </summary>
          public Keyword GetKeywordByName(string name)
          {
               return keywords.Where(x => x.Name == name).FirstOrDefault();
          }

          /// <summary>
          /// True only when both arguments are non-empty, the keyword exists and one of its
          /// versions equals version exactly; there is no range or prefix matching.
          /// </summary>
          public bool IsValidKeyword(string name, string version)
          {
               if ((!string.IsNullOrEmpty(name)) && (!string.IsNullOrEmpty(version)))
               {
                    Keyword key = GetKeywordByName(name);
                    if (key != null)
                    {
                         foreach (var ver in key.ValidVersions)
                         {
                              if (ver == version)
                              {
                                   return true;
                              }
                         }
                    }
               }

               return false;
          }

          /// <summary>
          /// Holds one Keyword element. Missing attributes leave the defaults: an empty Name,
          /// IsMandatory false, a null ParentSection, Type Undefined and no versions.
          /// </summary>
          public class Keyword
          {
               private string name = string.Empty;
               private bool isMandatory;
               private KeywordType type;
               private string parentSection;
               private List<string> validVersions = new List<string>();

               public Keyword(XPathNavigator keyword)
               {
                    if (keyword != null)
                    {
                         var nameNode = keyword.SelectSingleNode("./@Name");
                         if (nameNode != null)
                         {
                              name = nameNode.ToString();
                         }

                         var isMandatoryNode = keyword.SelectSingleNode("./@IsMandatory");
                         if (isMandatoryNode != null)
                         {
                              // ValueAsBoolean accepts the XML boolean forms true, false, 1 and 0
                              // and throws on any other text.
                              isMandatory = isMandatoryNode.ValueAsBoolean;
                         }

                         var parentSectionNode = keyword.SelectSingleNode("./@ParentSection");
                         if (parentSectionNode != null)
                         {
                              parentSection = parentSectionNode.Value;
                         }

                         var keywordTypeNode = keyword.SelectSingleNode("./@KeywordType");
                         // Compared with the enum names exactly, so "property" in lower case
                         // leaves Type at Undefined.
                         if (!string.IsNullOrEmpty(keywordTypeNode.Value))
                         {
                              if (XmlReader.KeywordType.Name.ToString() == keywordTypeNode.Value)
                              {
                                   type = XmlReader.KeywordType.Name;
                              }
                              else if (XmlReader.KeywordType.Property.ToString() == keywordTypeNode.Value)
                              {
                                   type = XmlReader.KeywordType.Property;
                              }
                              else if (XmlReader.KeywordType.Section.ToString() == keywordTypeNode.Value)
                              {
                                   type = XmlReader.KeywordType.Section;
                              }
                         }

                         // Each LINSpecVersion under LINSpecVersions adds its text, in document
                         // order; IsValidKeyword compares against these strings.
                         var versionNodes = keyword.Select("./LINSpecVersions/LINSpecVersion");
                         if (versionNodes != null)
                         {
                              foreach (XPathNavigator versionNode in versionNodes)
                              {
                                   validVersions.Add(versionNode.Value);
                              }
                         }
                    }
               }

               public string Name
               {
                    get { return name; }
               }

               public bool IsMandatory
               {
                    get { return isMandatory; }
               }

               public KeywordType Type
               {
                    get { return type; }
               }

               public string ParentSection
               {
                    get { return parentSection; }
               }

               public List<string> ValidVersions
               {
                    get { return validVersions; }
               }
          }

          /// <summary>
          /// Holds one Check element: its ID attribute and the text of its Text and Description
          /// children, each left at -1 or empty when missing.
          /// </summary>
          public class Check
          {
               private int checkID = -1;
               private string text = string.Empty;
               private string desc = string.Empty;

               public Check(XPathNavigator check)
               {
                    if (check != null)
                    {
                         var checkIDNode = check.SelectSingleNode("./@ID");
                         if (checkIDNode != null)
                         {
                              // ValueAsInt throws when the attribute is not an integer.
                              checkID = checkIDNode.ValueAsInt;
                         }

                         var textNode = check.SelectSingleNode("./Text");
                         if (textNode != null)
                         {
                              text = textNode.Value;
                         }

                         var descNode = check.SelectSingleNode("./Description");
                         if (descNode != null)
                         {
                              desc = descNode.Value;
                         }
                    }
               }

               public int CheckID
               {
                    get { return checkID; }
               }

               public string Text
               {
                    get { return text; }
               }

               public string Desc
               {
                    get { return desc; }
               }
          }

          /// <summary>
          /// Holds one Definition element: its Name, the text of each Values/Value child in order,
          /// and List or Range as its type.
          /// </summary>
          public class Definition
          {
               private string name = string.Empty;
               private List<string> values = new List<string>();
               private DefinitionType type;

               public Definition(XPathNavigator definition)
               {
                    if (definition != null)
                    {
                         var nameNode = definition.SelectSingleNode("./@Name");
                         if (nameNode != null)
                         {
                              name = nameNode.Value;
                         }

                         // For a Range, GetConstraintByName prints the first two values as the
                         // bounds, so their order in the XML decides the output.
                         var valueNodes = definition.Select("./Values/Value");
                         if (valueNodes != null)
                         {
                              foreach (XPathNavigator valueNode in valueNodes)
                              {
                                   values.Add(valueNode.Value);
                              }
                         }

                         var definitionTypeNode = definition.SelectSingleNode("./@DefinitionType");
                         if (definitionTypeNode != null)
                         {
                              if (XmlReader.DefinitionType.List.ToString() == definitionTypeNode.Value)
                              {
                                   type = XmlReader.DefinitionType.List;
                              }
                              else if (XmlReader.DefinitionType.Range.ToString() == definitionTypeNode.Value)
                              {
                                   type = XmlReader.DefinitionType.Range;
                              }
                         }
                    }
               }
               
               public string Name
               {
                    get { return name; }
               }

               public List<string> Values
               {
                    get { return values; }
               }

               public DefinitionType Type
               {
                    get { return type; }
               }
          }
     }
}
