// Stand-in for NGUI's ByteReader: reads UTF-8 text a CSV row at a time (quoted cells may hold commas and
// line breaks; a doubled quote inside a quoted cell is left doubled, as the callers unescape it).
using System.Text;

public class ByteReader
{
	private readonly string text;
	private int offset;

	public ByteReader(byte[] bytes)
	{
		text = bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);
		if (text.Length > 0 && text[0] == '\uFEFF')
			offset = 1;
	}

	/// <summary>
	/// The next row's cells, or null when the text is used up.
	/// </summary>
	public BetterList<string> ReadCSV()
	{
		if (offset >= text.Length)
			return null;

		var cells = new BetterList<string>();
		var cell = new StringBuilder();
		bool quoted = false;
		while (offset < text.Length)
		{
			char c = text[offset++];
			if (quoted)
			{
				if (c == '"')
				{
					if (offset < text.Length && text[offset] == '"')
					{
						cell.Append("\"\"");
						offset++;
					}
					else
						quoted = false;
				}
				else
					cell.Append(c);
			}
			else if (c == '"' && cell.Length == 0)
				quoted = true;
			else if (c == ',')
			{
				cells.Add(cell.ToString());
				cell.Length = 0;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && offset < text.Length && text[offset] == '\n')
					offset++;
				break;
			}
			else
				cell.Append(c);
		}
		cells.Add(cell.ToString());
		return cells;
	}
}
