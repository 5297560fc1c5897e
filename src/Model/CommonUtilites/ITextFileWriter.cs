/*
 * Writes a sequence of text lines to the named file.
 */
using System.Collections.Generic;

namespace SyviTec.Model.CommonUtilites
{
	internal interface ITextFileWriter
	{
		void WriteTextLinesToFile(string filename, IEnumerable<string> textLines);
	}
}
