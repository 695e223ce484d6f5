/*
 * Builds a random "first last" name from the playernames text resource. Lines after a [first]
 * header go into one list and lines after [last] into another; blank lines and lines before any
 * header are skipped.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class NameLoader 
{

	public static string GetRandomName()
	{
		string s = string.Empty;

		bool first = false;
		bool last = false;

		ArrayList fnames = new ArrayList();
		ArrayList lnames = new ArrayList();

		TextAsset namesFile = (TextAsset)Resources.Load ("playernames", typeof(TextAsset));
		StringReader textStream = new StringReader(namesFile.text);
		string line;
		while ((line = textStream.ReadLine()) != null) 
		{
			if (line.StartsWith("[first]"))
			{
				first = true;
				last = false;
			} 
			else if (line.StartsWith("[last]"))
			{
				first = false;
				last = true;
			}
			else if (line.Trim().Length > 0)
			{
				if (first)
					fnames.Add(line);

				if (last)
					lnames.Add(line);
			}

		}
	
		// Random.Range with int arguments excludes the max, so each index falls in 0..Count-1.
		s = fnames[Random.Range(0, fnames.Count)] + " " + lnames[Random.Range(0, lnames.Count)];
		
		textStream.Close();
		
		return s;
	}


}
