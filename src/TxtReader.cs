/*
 * Reads a text in a brace-structured format and indexes it against the keyword catalogue of an
 * XmlReader. The constructor normalises the text and calls Init, which runs GetFormattedList over
 * the whole text. That pass splits every physical line into pieces at comment markers and braces,
 * drops comments, records each remaining piece in significantLines, and returns the pieces at
 * brace depth zero. Init then splits those pieces into tokens and stores the known section and
 * property keywords with their zero-based line index. The Find methods answer lookups from these
 * lists, while the FindXText methods go back to the raw lines of fullText to cut out a block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Vector.FileEditors.LINConsistencyChecker
{
     public class TxtReader
     {

          /// <summary>
          /// Input text after the keyword replacement, with tabs turned into spaces; every line
          /// index this class stores is a zero-based index into its lines.
          /// </summary>
          private string fullText;
          /// <summary>
          /// Pairs of section keyword name and line index, in text order; an identical pair is
          /// stored once, but the same name on another line is stored again.
          /// </summary>
          private List<Tuple<string, int>> mainSections;
          /// <summary>
          /// Triples of property keyword name, the token after it (or empty) and line index,
          /// deduplicated the same way as mainSections.
          /// </summary>
          private List<Tuple<string, string, int>> mainProperties;
          /// <summary>
          /// Every non-comment piece of fullText at any brace depth, braces included, with its line
          /// index; GetFormattedList fills it as a side effect and FindMainEntity walks it.
          /// </summary>
          private List<Tuple<string, int>> significantLines;
          private XmlReader xmlReader;
          /// <summary>
          /// Only IsValid reads it; a negative value makes the reader invalid.
          /// </summary>
          private int startLine;

          /// <summary>
          /// text must not be null, as Contains is called on it at once. xmlReader may be null, in
          /// which case no sections or properties are recorded. Both replacements happen before
          /// Init, so every stored index and every later search in fullText refer to the same
          /// string.
          /// </summary>
          public TxtReader(string text, XmlReader xmlReader, int startLine)
          {
               if (text.Contains(CheckerResources.KeywordLINOEMvariantProtocolVersion))
               {
                    text = text.Replace(CheckerResources.KeywordLINOEMvariantProtocolVersion, "OEM_variant");
               }

               fullText = text.Replace("\t", " ");
               this.xmlReader = xmlReader;
               this.startLine = startLine;

               mainSections = new List<Tuple<string, int>>();
               mainProperties = new List<Tuple<string, string, int>>();
               significantLines = new List<Tuple<string, int>>();

               // Must run after the lists are created, because it fills them.
               Init();
          }

          public string FullText
          {
               get { return fullText; }
          }

          public List<Tuple<string, int>> MainSections
          {
               // Returns the live list, so changes made by a caller show up in FindMainSection.
               get { return mainSections; }
          }

          public List<Tuple<string, string, int>> MainProperties
          {
               // Returns the live list, so changes made by a caller show up in FindMainProperty
               // and FindMainValue.
               get { return mainProperties; }
          }

          /// <summary>
          /// Returns null for null or empty text, so callers must cope with that. "\r\n" comes
          /// first in the separator list, so a Windows line break splits once; otherwise it would
          /// yield an extra empty line and shift every later line index by one.
          /// </summary>
          private string[] SplitStringToLineArray(string text)
          {
               string[] lineArray = null;
               if (!string.IsNullOrEmpty(text))
               {
                    // Make sure whatever endings before are replaced
                    lineArray = text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
               }
               return lineArray;
          }

          /// <summary>
          /// Also records fullText's pieces in significantLines; only Init calls it, so those
          /// entries are added once.
          /// </summary>
          private Tuple<string, int>[] GetFormattedList()
          {
               return GetFormattedList(fullText);
          }

          /// <summary>
          /// Returns the depth-zero pieces of any text, each trimmed and joined with no separator,
          /// or an empty string for null or empty input. Example: "a = 1;", "{ x }" and "b = 2;" on
          /// three lines give "a = 1;b = 2;".
          /// </summary>
          public string CleanString(string text)
          {
               // Remove comments
               string resultText = string.Empty;
               if (!string.IsNullOrEmpty(text))
               {
                    // The count is taken first so that exactly the entries GetFormattedList
                    // appends for this text can be cut off again, leaving significantLines as it
                    // was built from fullText.
                    int significantCount = significantLines.Count;
                    Tuple<string, int>[] formattedLines = GetFormattedList(text);
                    // The pieces of another text are no significant lines of this one.
                    significantLines.RemoveRange(significantCount, significantLines.Count - significantCount);
                    if (formattedLines != null)
                    {
                         foreach (var line in formattedLines)
                         {
                              // Unlike RemoveComments, each piece is trimmed before joining, so
                              // pieces "a " and " b" give "ab" here but "a  b" there.
                              resultText += line.Item1.Trim();
                         }
                    }
               }
               return resultText;
          }

          /// <summary>
          /// Works in two passes: the first breaks each physical line into pieces tagged with that
          /// line's index, and the second tracks block comments and brace depth over all pieces in
          /// order. Returns an empty array rather than null, and appends to significantLines as a
          /// side effect.
          /// </summary>
          private Tuple<string, int>[] GetFormattedList(string text)
          {
               List<Tuple<string, int>> formattedLines = new List<Tuple<string, int>>();
               if (!string.IsNullOrEmpty(text))
               {
                    string[] lines = SplitStringToLineArray(text); 

                    List<Tuple<string, int>> tempLines = new List<Tuple<string, int>>();
                    for (int lineCounter = 0; lineCounter < lines.Length; lineCounter++)
                    {
                         string line = lines[lineCounter];

                         // Markers get pieces of their own so the second pass can test each piece
                         // with StartsWith; "//" only gets a break before it, so the comment text
                         // stays in the same piece as its marker.
                         if (line.Contains("/*"))
                         {
                              line = line.Replace("/*", "\n/*\n");
                         }
                         if (line.Contains("*/"))
                         {
                              line = line.Replace("*/", "\n*/\n");
                         }
                         if (line.Contains("//"))
                         {
                              line = line.Replace("//", "\n//");
                         }
                         if (line.Contains("{"))
                         {
                              line = line.Replace("{", "\n{\n");
                         }
                         if (line.Contains("}"))
                         {
                              line = line.Replace("}", "\n}\n");
                         }
                         // fullText has no tabs left, but texts passed in by CleanString may still
                         // contain them.
                         if (line.Contains("\t"))
                         {
                              line = line.Replace("\t", " ");
                         }
                         // Empty pieces from adjacent breaks are dropped; every piece keeps
                         // lineCounter, so all pieces cut from one line share its index.
                         string[] splittedLines = line.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                         // The rest of a line after "//" is comment, braces and "/*" included, and
                         // is left out; only "*/" is kept, as it still ends a block comment.
                         bool lineComment = false;
                         foreach (var splittedLine in splittedLines)
                         {
                              lineComment = (lineComment || splittedLine.StartsWith(@"//")) && splittedLine != @"*/";
                              if (!lineComment)
                              {
                                   tempLines.Add(new Tuple<string, int>(splittedLine, lineCounter));
                              }
                         }

                    }

                    bool commentBlock = false;
                    // Counts open braces outside comments across the whole text; a surplus "}"
                    // takes it below zero, and then no piece is returned until a "{" brings it
                    // back to zero.
                    int bracketCount = 0;
                    for (int i = 0; i < tempLines.Count; i++)
                    {
                         if (!string.IsNullOrEmpty(tempLines[i].Item1))
                         {
                              string line = tempLines[i].Item1.Trim();
                              int currentRowPos = tempLines[i].Item2;
                              if (!string.IsNullOrEmpty(line) && !line.StartsWith(@"//"))
                              {
                                   if (!line.StartsWith(@"/*"))
                                   {
                                        if (!line.StartsWith(@"*/"))
                                        {
                                             if (!commentBlock)
                                             {
                                                  // Recorded before the depth test, so pieces inside
                                                  // braces and the braces themselves are kept here
                                                  // even though they are not returned.
                                                  significantLines.Add(new Tuple<string, int>(line, currentRowPos));
                                                  if (line.StartsWith(@"{"))
                                                  {
                                                       bracketCount++;
                                                  }
                                                  else if (line.StartsWith(@"}"))
                                                  {
                                                       bracketCount--;
                                                  }
                                                  else if (bracketCount == 0)
                                                  {
                                                       // The untrimmed piece is returned. Example: lines "A
                                                       // {", " x;", "}" and "B;" return ("A ", 0) and
                                                       // ("B;", 3), while significantLines gets "A", "{",
                                                       // "x;", "}" and "B;".
                                                       formattedLines.Add(tempLines[i]);
                                                  }
                                             }
                                        }
                                        else
                                        {
                                             commentBlock = false;
                                        }
                                   }
                                   else
                                   {
                                        commentBlock = true;
                                   }
                              }
                         }
                    }
               }
               return formattedLines.ToArray();
          }

          /// <summary>
          /// Returns the depth-zero non-comment pieces of the given text joined without
          /// separators. It applies the same splitting rules as GetFormattedList.
          /// </summary>
          public string RemoveComments(string text)
          {
               // Remove comments
               string resultText = string.Empty;

               // Unlike GetFormattedList, null or empty text is turned into an empty array here,
               // line indices are not kept and significantLines is never touched.
               string[] lines = SplitStringToLineArray(text) ?? new string[0]; 

               List<string> tempLines = new List<string>();
               for (int i = 0; i < lines.Length; i++)
               {
                    string line = lines[i];

                    // Split the lines formatted in C# format to an own row
                    if (line.Contains("/*"))
                    {
                         line = line.Replace("/*", "\n/*\n");
                    }
                    if (line.Contains("*/"))
                    {
                         line = line.Replace("*/", "\n*/\n");
                    }
                    if (line.Contains("//"))
                    {
                         line = line.Replace("//", "\n//");
                    }
                    if (line.Contains("{"))
                    {
                         line = line.Replace("{", "\n{\n");
                    }
                    if (line.Contains("}"))
                    {
                         line = line.Replace("}", "\n}\n");
                    }
                    if (line.Contains("\t"))
                    {
                         line = line.Replace("\t", " ");
                    }
                    string[] splittedLines = line.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    bool lineComment = false;
                    foreach (var splittedLine in splittedLines)
                    {
                         lineComment = (lineComment || splittedLine.StartsWith(@"//")) && splittedLine != @"*/";
                         if (!lineComment)
                         {
                              tempLines.Add(splittedLine);
                         }
                    }
               }

               // Same block and depth tracking as the second pass of GetFormattedList.
               bool commentBlock = false;
               int bracketCount = 0;
               for (int i = 0; i < tempLines.Count; i++)
               {
                    if (!string.IsNullOrEmpty(tempLines[i]))
                    {
                         string line = tempLines[i].Trim();
                         if (!string.IsNullOrEmpty(line) && !line.StartsWith(@"//"))
                         {
                              if (!line.StartsWith(@"/*"))
                              {
                                   if (!line.StartsWith(@"*/"))
                                   {
                                        if (!commentBlock)
                                        {
                                             if (line.StartsWith(@"{"))
                                             {
                                                  bracketCount++;
                                             }
                                             else if (line.StartsWith(@"}"))
                                             {
                                                  bracketCount--;
                                             }
                                             else if (bracketCount == 0)
                                             {
                                                  // Pieces from different lines are joined with no
                                                  // separator, so "x" on one line and "y" on the next
                                                  // give "xy"; only the final result is trimmed.
                                                  resultText += tempLines[i];
                                             }
                                        }
                                   }
                                   else
                                   {
                                        commentBlock = false;
                                   }
                              }
                              else
                              {
                                   commentBlock = true;
                              }
                         }
                    }
               }

               return resultText.Trim();
          }

          /// <summary>
          /// Turns the depth-zero pieces of fullText into section and property entries. Nothing is
          /// recorded when no XmlReader was given or no pieces were found, but significantLines is
          /// filled regardless, because GetFormattedList runs first.
          /// </summary>
          private void Init()
          {
               Tuple<string, int>[] lines = GetFormattedList();

               if (lines != null)
               {
                    if ((0 < lines.Length) && (xmlReader != null))
                    {
                         foreach (Tuple<string, int> line in lines)
                         {
                              int lineNumber = line.Item2;
                              if (!string.IsNullOrEmpty(line.Item1))
                              {
                                   // A piece may hold several statements, so it is split at ';'
                                   // first, and every statement gets the piece's line index.
                                   string[] propertyLines = line.Item1.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                   if (propertyLines != null)
                                   {
                                        if (0 < propertyLines.Length)
                                        {
                                             foreach (var propertyLine in propertyLines)
                                             {
                                                  // Colons, equals signs, spaces and double quotes all
                                                  // separate tokens, so P = "v" yields "P" and "v".
                                                  // Every token is looked up, including tokens in
                                                  // value position.
                                                  string[] properties = propertyLine.Trim().Split(new char[] { ':', '=', ' ', '\"' }, StringSplitOptions.RemoveEmptyEntries);
                                                  for (int i = 0; i < properties.Length; i++)
                                                  {
                                                       // Null for unknown tokens; keywords of type Name or
                                                       // Undefined are found but not stored.
                                                       XmlReader.Keyword k = xmlReader.GetKeywordByName(properties[i]);
                                                       if (k != null)
                                                       {
                                                            if (XmlReader.KeywordType.Section == k.Type)
                                                            {
                                                                 Tuple<string, int> sectionPair = new Tuple<string, int>(properties[i], lineNumber);
                                                                 // Tuple equality compares the items, so only the
                                                                 // same name on the same line is skipped as a
                                                                 // duplicate.
                                                                 if (!mainSections.Contains(sectionPair))
                                                                 {
                                                                      mainSections.Add(sectionPair);
                                                                 }
                                                            }

                                                            if (XmlReader.KeywordType.Property == k.Type)
                                                            {
                                                                 // The value is the next token only: "P = 19.2 kbps"
                                                                 // stores "19.2", and a property at the end of its
                                                                 // statement gets an empty value.
                                                                 string value = string.Empty;
                                                                 if (i < (properties.Length - 1))
                                                                 {
                                                                      value = properties[i + 1];

                                                                      // Hack for LIN Protocol Version (2.0 and 2.0 ISO17987 are formatted differently
                                                                      if (value == "ISO17987" && (i+2 < properties.Length))
                                                                      {
                                                                          // The colon split breaks such a value apart, so for
                                                                          // these three keywords it is joined again: tokens P,
                                                                          // ISO17987 and 2.1 give the value "ISO17987:2.1".
                                                                          if (k.Name == CheckerResources.KeywordLDFProtocol || k.Name == CheckerResources.KeywordLDFProtocolVersion || k.Name == CheckerResources.KeywordLDFLanguageVersion)
                                                                          {
                                                                              value = value + ":" + properties[i+2];
                                                                          }
                                                                      }
                                                                 }

                                                                 Tuple<string, string, int> propertyPair = new Tuple<string, string, int>(properties[i], value, lineNumber);
                                                                 if (!mainProperties.Contains(propertyPair))
                                                                 {
                                                                      mainProperties.Add(propertyPair);
                                                                 }
                                                            }
                                                       }
                                                  }
                                             }
                                        }
                                   }
                              }
                         }
                    }
               }
          }

          /// <summary>
          /// Returns the line index of the earliest entry with exactly this name, or -1 when there
          /// is none; mainSections is in text order, so the first match is the first occurrence.
          /// </summary>
          public int FindMainSection(string section)
          {
               // First found line in document
               int lineNumber = -1;

               List<int> lineNumbers = new List<int>();

               if (mainSections != null)
               {
                    foreach (var mainSection in mainSections)
                    {
                         if (mainSection.Item1 == section)
                         {
                              lineNumbers.Add(mainSection.Item2);
                         }
                    }
               }

               if (1 <= lineNumbers.Count)
               {
                    lineNumber = lineNumbers[0];
               }

               return lineNumber;
          }

          /// <summary>
          /// Returns the line index of the first piece in significantLines whose depth-zero text,
          /// split at , ; : ( ) and =, has a part equal to entity once both are trimmed, or -1.
          /// entity must not be null.
          /// </summary>
          public int FindMainEntity(string entity)
          {
               // First found line in document
               int lineNumber = -1;

               List<int> lineNumbers = new List<int>();
               // The depth carries across pieces, and braces are pieces of their own, so every
               // piece between a "{" and its "}" contributes no characters and text inside braces
               // never matches.
               int bracketCount = 0;
               foreach (var line in significantLines)
               {
                    string outerBracketsOnly = string.Empty;
                    foreach (char character in line.Item1)
                    {
                         if (character == '{')
                         {
                              bracketCount++;
                         }
                         else if (character == '}')
                         {
                              bracketCount--;
                         }
                         else if (bracketCount == 0)
                         {
                              outerBracketsOnly += character;
                         }
                    }

                    // Spaces are not separators, so a part must match as a whole. Example: "S =
                    // 19.2 kbps;" gives "S ", " 19.2 kbps" and "", so entity "S" matches but
                    // "19.2" does not.
                    var searchLines = outerBracketsOnly.Split(new char[] { ',', ';', ':', '(', ')', '=' });
                    foreach (var searchLine in searchLines)
                    {
                         if (searchLine.Trim() == entity.Trim())
                         {
                              lineNumbers.Add(line.Item2);
                         }
                    }
               }

               if (1 <= lineNumbers.Count)
               {
                    lineNumber = lineNumbers[0];
               }

               return lineNumber;
          }

          /// <summary>
          /// First line index stored for the property name, or -1.
          /// </summary>
          public int FindMainProperty(string property)
          {
               // First found line in document
               int lineNumber = -1;

               List<int> lineNumbers = new List<int>();

               if (mainProperties != null)
               {
                    foreach (var mainProperty in mainProperties)
                    {
                         if (mainProperty.Item1 == property)
                         {
                              lineNumbers.Add(mainProperty.Item3);
                         }
                    }
               }

               if (1 <= lineNumbers.Count)
               {
                    lineNumber = lineNumbers[0];
               }

               return lineNumber;
          }

          /// <summary>
          /// Value of the first entry stored for the name; an unknown name and a property stored
          /// without a value both give an empty string.
          /// </summary>
          public string FindMainValue(string property)
          {
               // First found line in document
               string value = string.Empty;

               List<string> values = new List<string>();

               if (mainProperties != null)
               {
                    foreach (var mainProperty in mainProperties)
                    {
                         if (mainProperty.Item1 == property)
                         {
                              values.Add(mainProperty.Item2);
                         }
                    }
               }

               if (1 <= values.Count)
               {
                    value = values[0];
               }

               return value;
          }

          /// <summary>
          /// Cuts the block that follows the first occurrence of a section out of the raw lines of
          /// fullText. Braces inside comments are counted too, because the raw lines are scanned
          /// rather than the cleaned pieces. An unknown section gives an empty string, and fullText
          /// must not be empty, because its line array would then be null.
          /// </summary>
          public string FindSectionText(string section)
          {
               string resultString = string.Empty;

               StringBuilder stringBuilder = new StringBuilder();

               int lineNo = FindMainSection(section);
               int bracketCount = 0;
               bool sectionStarted = false;

               string[] lines = SplitStringToLineArray(fullText);
               // For an unknown section lineNo is -1, and the guard below skips every pass.
               for (int i = lineNo; i < lines.Length; i++)
               {
                    if ((i >= lineNo) && (0 <= lineNo))
                    {
                         // Counts are netted per line, so a line such as "A { x }" nets zero and
                         // does not start the section, and the scan goes on to later lines. The
                         // first line that leaves the depth above zero starts the block, and the
                         // next line that brings it to zero or below ends it, that line included.
                         bracketCount += lines[i].Count(x => x == '{');
                         bracketCount -= lines[i].Count(x => x == '}');

                         stringBuilder.AppendLine(lines[i]);

                         if (bracketCount > 0)
                         {
                              sectionStarted = true;
                         }
                         else if (bracketCount <= 0)
                         {
                              if (sectionStarted)
                              {
                                   break;
                              }
                         }
                    }
               }

               // The first '{' is removed, then everything up to and including the first
               // occurrence of the section name, then the last '}' and what follows it except the
               // final character. Example: "Nodes {", "  M;" and "}" with "\r\n" as
               // Environment.NewLine end as " \r\n  M;\r\n\n".
               string tempString = stringBuilder.ToString();
               int indexOfFirstCurly = tempString.IndexOf('{');

               if (indexOfFirstCurly >= 0)
               {
                    tempString = tempString.Remove(indexOfFirstCurly, 1);
               }

               int indexOfSection = tempString.IndexOf(section);
               if (indexOfSection >= 0)
               {
                    tempString = tempString.Remove(0, indexOfSection + section.Length);
               }

               int lastOfSecondCurly = tempString.LastIndexOf('}');
               if (lastOfSecondCurly >= 0)
               {
                    tempString = tempString.Remove(lastOfSecondCurly, tempString.Length - lastOfSecondCurly - 1);
               }

               resultString = tempString;

               return resultString;
          }

          /// <summary>
          /// Same block cutting as FindSectionText, but the start line comes from FindMainEntity
          /// and the entity name is removed instead of a section name.
          /// </summary>
          public string FindEntitySectionText(string entity)
          {
               string resultString = string.Empty;


               StringBuilder stringBuilder = new StringBuilder();

               int lineNo = FindMainEntity(entity);
               int bracketCount = 0;
               bool sectionStarted = false;

               string[] lines = SplitStringToLineArray(fullText);
               for (int i = lineNo; i < lines.Length; i++)
               {
                    if ((i >= lineNo) && (0 <= lineNo))
                    {
                         bracketCount += lines[i].Count(x => x == '{');
                         bracketCount -= lines[i].Count(x => x == '}');

                         stringBuilder.AppendLine(lines[i]);

                         if (bracketCount > 0)
                         {
                              sectionStarted = true;
                         }
                         if (bracketCount <= 0)
                         {

                              if (sectionStarted)
                              {
                                   break;
                              }
                         }
                    }
               }

               string tempString = stringBuilder.ToString();
               int indexOfFirstCurly = tempString.IndexOf('{');

               if (indexOfFirstCurly >= 0)
               {
                    tempString = tempString.Remove(indexOfFirstCurly, 1);
               }

               int indexOfEntity = tempString.IndexOf(entity);
               if (indexOfEntity >= 0)
               {
                    tempString = tempString.Remove(0, indexOfEntity + entity.Length);
               }

               int lastOfSecondCurly = tempString.LastIndexOf('}');
               if (lastOfSecondCurly >= 0)
               {
                    tempString = tempString.Remove(lastOfSecondCurly, tempString.Length - lastOfSecondCurly - 1);
               }

               resultString = tempString;

               return resultString;
          }

          /// <summary>
          /// Cuts a definition that runs from a ':' to its ';' out of the raw lines, starting at
          /// the entity's line and counting colons and semicolons the way braces are counted
          /// elsewhere.
          /// </summary>
          public string FindEntityDefinitionText(string entity)
          {
               string resultString = string.Empty;

               StringBuilder stringBuilder = new StringBuilder();

               int lineNo = FindMainEntity(entity);
               int bracketCount = 0;
               bool sectionStarted = false;

               string[] lines = SplitStringToLineArray(fullText);
               for (int i = lineNo; i < lines.Length; i++)
               {
                    if ((i >= lineNo) && (0 <= lineNo))
                    {
                         // A line holding both, such as "E: 1;", nets zero and does not start the
                         // definition, so the scan moves on to the following lines.
                         bracketCount += lines[i].Count(x => x == ':');
                         bracketCount -= lines[i].Count(x => x == ';');

                         stringBuilder.AppendLine(lines[i]);

                         if (bracketCount > 0)
                         {
                              sectionStarted = true;
                         }
                         if (bracketCount <= 0)
                         {

                              if (sectionStarted)
                              {
                                   break;
                              }
                         }
                    }
               }

               // The first ':' is removed, then everything through the first occurrence of the
               // entity, then the first ';' and what follows it except the last character.
               // Example: "E:" and " 1, 2;" with "\r\n" line endings give "\r\n 1, 2\n".
               string tempString = stringBuilder.ToString();
               int indexOfFirstColon = tempString.IndexOf(':');

               if (indexOfFirstColon >= 0)
               {
                    tempString = tempString.Remove(indexOfFirstColon, 1);
               }

               int indexOfEntity = tempString.IndexOf(entity);
               if (indexOfEntity >= 0)
               {
                    tempString = tempString.Remove(0, indexOfEntity + entity.Length);
               }

               int indexOfSemiColon = tempString.IndexOf(';');
               if (indexOfSemiColon >= 0)
               {
                    tempString = tempString.Remove(indexOfSemiColon, tempString.Length - indexOfSemiColon - 1);
               }

               resultString = tempString;

               return resultString;
          }

          /// <summary>
          /// False when the text is empty or startLine is negative; the parsed content itself is
          /// not checked.
          /// </summary>
          public bool IsValid()
          {
               return ((string.IsNullOrEmpty(FullText)) || ((0 > startLine))) ? (false) : (true);
          }

     }
}
