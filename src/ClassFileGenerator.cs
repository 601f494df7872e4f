/*
 * Writes C# source text for one public class whose body is a set of nested enums and saves it with
 * IOUtils.WriteFile. Every enum member is upper-cased and given its index as its value. An
 * optional header is placed above the class inside a block comment.
 */
using System.Collections.Generic;
using System.Text;

public static class ClassFileGenerator
{
    private const string ENDL = "\n";

    /// <summary>
    /// enumNames[i] names the enum built from enumContents[i], so both must have the same count; if
    /// they differ, or any argument is null or empty, nothing is written.
    /// </summary>
    public static void GenerateEnumFileClass(string path, string className, string[] enumNames, List<string[]> enumContents, string headerText)
    {
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(className)
            || enumNames == null || enumContents == null || enumContents.Count != enumNames.Length)
        {
            return;
        }

        StringBuilder sb = new StringBuilder();
        sb.Append("public class " + className + " \n{\n");
        for (int i = 0; i < enumNames.Length; ++i)
        {
            string enumName = enumNames[i];
            string[] enumNamesArray = enumContents[i];
            // An enum whose item array is null or empty is skipped silently, and the others are
            // still written.
            AddEnum(sb, enumName, enumNamesArray);
        }
        sb.Append("}\n");

        string header = string.Empty;

        if (!string.IsNullOrEmpty(headerText))
        {
            // The header text goes inside a block comment so that the generated file still
            // compiles.
            header = "/*\n" + headerText + "\n*/\n\n";
        }

        string toSave = header + sb.ToString();
        // WriteFile creates the target directory first if it is missing.
        IOUtils.WriteFile(path, toSave);
    }

    private static void AddEnum(StringBuilder sb, string enumName, string[] enumItems)
    {
        if (sb == null || string.IsNullOrEmpty(enumName) || enumItems == null || enumItems.Length <= 0)
        {
            return;
        }
        sb.Append("\n\tpublic enum " + enumName + " \n\t{\n");
        for (int i = 0; i < enumItems.Length; ++i)
        {
            AddEnumItem(sb, enumItems[i], i);
            // A comma goes after every item but the last; items "red" and "blue" become "RED = 0,"
            // then "BLUE = 1".
            if (i < enumItems.Length - 1)
            {
                sb.Append(",");
            }
            sb.Append("\n");
        }
        sb.Append("\t}\n");
    }

    private static void AddEnumItem(StringBuilder sb, string id, int index)
    {
        sb.AppendFormat("\t\t{0} = {1}", id.ToUpper(), index.ToString());
    }

}
