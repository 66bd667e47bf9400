/*
 * Reads a text file line by line and writes a copy beside it with "_mltool" inserted before the
 * last four characters of the path, after the user picks one of three modes. In num mode each line
 * holding a chosen marker gets it replaced by a rising counter. In loc mode each line is treated
 * as a key and followed by a title-cased text built from it. In str mode each marker is replaced
 * in turn by entries from a '.'-separated list that cycles over the whole file. Main holds all
 * state in locals, and the reader and writer are opened before the mode branch and closed at the
 * end of it.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Magical_Replacer_V3
{
    [StandardModule]
    sealed class Module1
    {
        [STAThread]
        public static void Main()
        {
            // Holds the input path, and in str mode it is reused for the strings file, which is
            // safe because the output path is already built from it by then.
            string fileLocation = default;
            string func;
            bool isFileLocationFound = false;

            // Matching is case-insensitive and each mode has a one-letter alias; the choice is
            // normalised to "num", "str" or "loc" so later branches only compare those three.
            while (true)
            {
                Console.Clear();
                Console.WriteLine("================================================================================");
                Console.WriteLine("                                 The Multi-Tool                                 ");
                Console.WriteLine("================================================================================");
                Console.WriteLine(" ");
                Console.WriteLine("What function do you want (num/str/loc)?");
                func = Console.ReadLine();
                if (func.ToLower() == "num" | func.ToLower() == "n")
                {
                    func = "num";
                    break;
                }
                else
                {
                    if (func.ToLower() == "str" | func.ToLower() == "s")
                    {
                        func = "str";
                        break;
                    }
                    else
                    {
                        if (func.ToLower() == "loc" | func.ToLower() == "c")
                        {
                            func = "loc";
                            break;
                        }
                        else
                        {
                            Interaction.MsgBox("That was not a valid input.", MsgBoxStyle.Critical);
                        }
                    }
                }
            }

            StreamReader reader = default;
            // Asks again until a StreamReader opens; any exception shows the message and clears
            // the screen. The reader stays open until the chosen mode closes it.
            while (!isFileLocationFound)
            {
                try
                {
                    Console.WriteLine("Where and what is the file?");
                    fileLocation = Console.ReadLine();
                    reader = new StreamReader(fileLocation);
                    isFileLocationFound = true;
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    Interaction.MsgBox("The original file cannot be found, or it is not a .txt file. Make sure the file extension is at the end of the path.", MsgBoxStyle.Critical);
                    Console.Clear();
                    ProjectData.ClearProjectError();
                }
            }



            // For "C:\data\keys.txt" this gives "C:\data\keys_mltool.txt", which assumes a
            // four-character extension such as ".txt".
            string getLoc = fileLocation.Insert(checked(Strings.Len(fileLocation) - 4), "_mltool");
            // Creating and closing first leaves an empty file, so the writer starts from nothing
            // even if an older output exists.
            FileStream fileStreamLocalised = File.Create(getLoc);
            fileStreamLocalised.Close();
            StreamWriter localisedWriter = new StreamWriter(getLoc);


            string word = default;

            // Loc mode needs no marker, so only the other two modes ask for one.
            if (func == "str" | func == "num")
            {
                Console.WriteLine("\r\nWhat string am I replacing? Make sure there is only one instance of the string on any line. Using non-alphanumeric characters for the replacement string is best.");
                word = Console.ReadLine();
            }

            if (func == "num")
            {
                Console.WriteLine("\r\nWhat number do you want to start from?");
                // Input that does not convert to an integer throws here, and nothing in Main
                // catches it.
                int num = Conversions.ToInteger(Console.ReadLine());
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    if (line.Contains(word))
                    {
                        // Contains and IndexOf are both ordinal, so the index is never -1 here.
                        // Only the first occurrence is replaced: with marker "##" and start 5, "id
                        // ## x" becomes "id 5 x" and the next matching line gets 6.
                        var wordBeginning = line.IndexOf(word, StringComparison.Ordinal);
                        var toOutput = "";


                        for (int i = 0; i < wordBeginning; i++)
                            toOutput += line[i];
                        toOutput += num;
                        // Checked arithmetic makes the counter throw on passing int.MaxValue
                        // instead of wrapping to a negative number.
                        num = checked(num + 1);
                        for (var i = wordBeginning + Strings.Len(word); i < Strings.Len(line); i++)
                            toOutput += line[i];
                        localisedWriter.WriteLine(toOutput);
                    }
                    else
                    {
                        localisedWriter.WriteLine(line);
                    }
                }

                reader.Close();
                localisedWriter.Close();
                _ = Interaction.MsgBox("Done. You will find the new file at: \r\n" + getLoc, MsgBoxStyle.OkOnly);
            }

            else if (func == "loc")
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    // An empty line is copied as it is, as in the other modes.
                    if (line.Length == 0)
                    {
                        localisedWriter.WriteLine(line);
                        continue;
                    }
                    // Drops the first two characters of each key before building the text. A
                    // line of one character throws here.
                    var withoutCode = line.Substring(2);
                    // Trace: "ui_main_menu" loses "ui", becomes " main menu", then title case
                    // gives " Main Menu", keeping the leading space from the underscore.
                    // TextInfo.ToTitleCase leaves words that are all capitals unchanged.
                    string lstring = "";
                    foreach (char ch in withoutCode)
                    {
                        if (ch == '_')
                        {
                            lstring += " ";
                        }
                        else
                        {
                            lstring += ch;
                        }
                    }
                    lstring = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(lstring);
                    // The original key comes first, then the built text, then a run of empty
                    // semicolon-separated fields ending in "x".
                    localisedWriter.WriteLine(line + ";" + lstring + ";;;;;;;;;;;x");
                }
                reader.Close();
                localisedWriter.Close();
                _ = Interaction.MsgBox("Done. You will find the new file at: \r\n" + getLoc + "\r\nRemember to check for any localisation errors.", MsgBoxStyle.OkOnly);
            }

            else
            {
                string wordList = default;
                bool isMethodFound = false;
                while (!isMethodFound)
                {
                    Console.WriteLine("Read strings from a file or enter into command window?\r\n(F = File, C = cmd window)");
                    string method = Console.ReadLine();
                    if (method.ToLower() == "f")
                    {
                        isMethodFound = true;
                        bool isStringsFileFound = false;
                        while (!isStringsFileFound)
                        {
                            try
                            {
                                Console.WriteLine("Where and what is the file that contains the string?");
                                fileLocation = Console.ReadLine();
                                StreamReader rStrings = new StreamReader(fileLocation);
                                // Only the first line of the strings file is used as the list.
                                wordList = rStrings.ReadLine();
                                rStrings.Close();
                                isStringsFileFound = true;
                            }
                            catch (Exception ex)
                            {
                                ProjectData.SetProjectError(ex);
                                Interaction.MsgBox("The original file cannot be found, or it is not a .txt file. Make sure the file extension is at the end of the path.", MsgBoxStyle.Critical);
                                Console.Clear();
                                ProjectData.ClearProjectError();
                            }
                        }
                    }
                    else if (method.ToLower() == "c")
                    {
                        isMethodFound = true;
                        Console.WriteLine("\r\nGive me a list of strings, formatted with '.' between them.");
                        wordList = Console.ReadLine();
                    }
                    else
                    {
                        isMethodFound = false;
                        Interaction.MsgBox("That was an invalid input.", MsgBoxStyle.Critical);
                        Console.Clear();
                    }

                }
                // A limit of -1 means no limit, so "red.green" gives two entries and two dots in a
                // row give an empty entry.
                string[] rWords = Strings.Split(wordList, ".", -1, CompareMethod.Binary);
                // Not reset per line, so the list keeps cycling across the whole file rather than
                // restarting at its first entry on each line.
                int enumNum = 0;
                while (!reader.EndOfStream)
                {
                    string currentLine = reader.ReadLine();
                    string replacedLine = "";
                    bool isReplacing = true;
                    // InStr positions are 1-based, so 1 searches from the line's start.
                    int start = 1;
                    while (isReplacing)
                    {
                        // Wraps back to the first entry once every entry has been used.
                        if (enumNum > rWords.Count() - 1) enumNum = 0;
                        // Replaces only the first occurrence after the last entry put in on each
                        // pass, so several markers on one line each take the next list entry in
                        // turn, and an entry that holds the marker is not replaced again.
                        int at = Strings.InStr(start, currentLine, word, CompareMethod.Binary);
                        // Strings.Replace with a start position returns only the text from that
                        // position on, so Left puts the earlier part of the line back.
                        replacedLine = at == 0 ? currentLine : Strings.Left(currentLine, at - 1) + Strings.Replace(currentLine, word, rWords[enumNum], at, 1, CompareMethod.Binary);
                        // Trace with marker "#", list "a.b", line "#-#": the first pass gives
                        // "a-#" and start 2, the second finds 3 and gives "a-b" and start 4, and
                        // the third finds nothing and ends the loop.
                        start = at + Strings.Len(rWords[enumNum]);
                        // The loop ends on the first pass that changes nothing, and only passes
                        // that inserted an entry move to the next one.
                        if (Operators.CompareString(currentLine, replacedLine, false) == 0) isReplacing = false;
                        else
                            enumNum += 1;
                        currentLine = replacedLine;
                    }
                    // Lines without the marker are written unchanged.
                    localisedWriter.WriteLine(replacedLine);
                }
                reader.Close();
                localisedWriter.Close();
                _ = Interaction.MsgBox("Done. You will find the new file at: \r\n" + getLoc, MsgBoxStyle.OkOnly);
            }

        }
    }
}
