/*
 * Turns a text file that lays out characters as a grid into glyph entries. Each character is
 * treated as one 8x8 pixel cell. The entries are written, with a leading count, to an "out_" copy
 * beside the source file in the project's Fonts folder.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Reflection;

///////////////////////////////////////////////////////////////////////////////
/// \class CGFontGenerator
/// 
/// \ingroup classes
/// 
/// \brief font Generator
///
/// \date Jul 21, 2016
///////////////////////////////////////////////////////////////////////////////
public class CGFontGenerator : MonoBehaviour {

	/// <summary>
	/// Reads the source file, builds one entry for each cell and logs the result. It then adds the
	/// count line and writes the file, overwriting any earlier output of the same name.
	/// </summary>
	public void GenerageFontMeta(string path) {

		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}] {3}", DateTime.UtcNow.ToString (), GetType ().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, Application.dataPath + "/Fonts/" + path), HelperTools.ConsoleColor.WHITE);

		string[] lines = File.ReadAllLines(Application.dataPath + "/Fonts/" + path);

		// Every entry fixes the size, offsets and advance at 8 pixels; only the id, the cell
		// position and the character itself change.
		string meta_data = "char id={0} x={1}   y={2}   width=8     height=8     xoffset=0     yoffset=0     xadvance=8     page=0  chnl=15  ch='{3}'";
		int line_counter = 0;
		int char_counter = 0;
		int total_char_cnt = 0;

		StringBuilder output = new StringBuilder();

		foreach(string line in lines) {

			char_counter = 0;

			foreach(char ch in line) {

				// A '@' produces no entry and isn't counted, but it still takes up a column, so
				// the characters after it keep their grid positions.
				if(ch != '@') {
					// Position comes from the grid: an 'A' in row 2, column 3 (both zero-based)
					// gives id=65, x=24, y=16.
					output.AppendLine(string.Format(meta_data, (int)ch , (char_counter * 8), (line_counter * 8), ch));
					total_char_cnt++;
				}
				char_counter++;
			}
			line_counter++;
		}

		HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}] \n{3}", DateTime.UtcNow.ToString (), GetType ().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, output.ToString()), HelperTools.ConsoleColor.WHITE);

		// The count line is put in front only after every line has been scanned, because the total
		// is known only then.
		output.Insert (0, "chars count=" + total_char_cnt.ToString () + "\n");

		File.WriteAllText(Application.dataPath + "/Fonts/out_" + path, output.ToString());

	}
	
}
