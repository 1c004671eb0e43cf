/*
 * Turns text tables into objects by reflection. Read matches each header cell to a public field of
 * T, then builds one new T per non-blank line and converts each cell with Parse. Tables.SetScalar
 * also calls Parse on its own to convert single values. Errors surface as a FormatException naming
 * the file, and for a bad cell also its line number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Veltetor.CSAGA.ConstData
{
    // Reads a tab-separated text table: the first line names the fields, each further line is a row.
    public static class TableReader
    {
        public static List<T> Read<T>(string file) where T : new()
        {
            List<T> rows = new List<T>();
            // A missing file throws from File.ReadAllLines. An empty file returns an empty list
            // without checking any header.
            string[] lines = File.ReadAllLines(file);
            if (lines.Length == 0)
            {
                return rows;
            }
            string[] header = lines[0].Split('\t');
            FieldInfo[] fields = new FieldInfo[header.Length];
            for (int i = 0; i < header.Length; i++)
            {
                // Header cells are trimmed before lookup. The lookup is case-sensitive and sees
                // only public fields, so a property, or a name such as N_ID, fails here.
                fields[i] = typeof(T).GetField(header[i].Trim());
                if (fields[i] == null)
                {
                    throw new FormatException(file + ": unknown field " + header[i]);
                }
            }
            for (int n = 1; n < lines.Length; n++)
            {
                // Blank or whitespace-only lines are skipped but still counted, so the line
                // numbers in errors match the file.
                if (lines[n].Trim().Length == 0)
                {
                    continue;
                }
                string[] cells = lines[n].Split('\t');
                T row = new T();
                // Cells past the header are ignored, and a short row leaves its trailing fields at
                // their defaults. With a three-field header, the row 7<TAB>12 leaves the third
                // field at 0 or null.
                for (int i = 0; i < fields.Length && i < cells.Length; i++)
                {
                    try
                    {
                        fields[i].SetValue(row, Parse(fields[i].FieldType, cells[i]));
                    }
                    catch (FormatException)
                    {
                        // n indexes lines from zero, so n + 1 is the line as seen in the file; a
                        // bad n_HP cell on the third line reports ":3: bad n_HP". Only
                        // FormatException is rewrapped, and an OverflowException from Parse passes
                        // through unchanged.
                        throw new FormatException(file + ":" + (n + 1) + ": bad " + header[i] + " '" + cells[i] + "'");
                    }
                }
                rows.Add(row);
            }
            return rows;
        }

        public static object Parse(Type type, string text)
        {
            if (type == typeof(string))
            {
                // Strings are kept untrimmed, and each literal backslash followed by n becomes a
                // newline.
                return text.Replace("\\n", "\n");
            }
            text = text.Trim();
            if (type == typeof(float))
            {
                return text.Length == 0 ? 0f : float.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type == typeof(int[]) || type == typeof(List<int>))
            {
                // A cell such as 4|5|6 splits to {4, 5, 6}, and an empty cell gives no elements.
                // Each part must be an integer, so a trailing '|' leaves an empty part that fails
                // to parse.
                string[] cells = text.Length == 0 ? new string[0] : text.Split('|');
                int[] values = new int[cells.Length];
                for (int i = 0; i < cells.Length; i++)
                {
                    values[i] = int.Parse(cells[i], CultureInfo.InvariantCulture);
                }
                return type == typeof(int[]) ? (object)values : new List<int>(values);
            }
            // Every remaining type goes through int parsing, and an empty cell becomes 0. Enums
            // are converted from that int, so values without a named member are accepted.
            int value = text.Length == 0 ? 0 : int.Parse(text, CultureInfo.InvariantCulture);
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            return value;
        }
    }
}
