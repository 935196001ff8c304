using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A server page's reply: scenes, each a header line "#ID ARG0 ARG1 ..." followed by its text lines.
/// A text line written with a leading '\' has it stripped. Before any readScene the first scene is
/// current; a missing argument reads as 0 and a line past the scene's end as an empty string.
/// </summary>
public class csTextFile
{
	class Scene {
		public int	nID;
		public long[]	args;
		public List<string>	lines = new List<string>();
	}

	private List<Scene>	scenes = new List<Scene>();
	private int	nScene = 0;
	private int	nLine = 0;

	public csTextFile() {
	}

	public csTextFile(string strReply) {
		if (strReply == null)
			return;
		string[] lines = strReply.Split('\n');
		int nLines = lines.Length;
		// The terminator of the last line leaves one empty piece behind.
		if (strReply.EndsWith("\n"))
			nLines--;
		for (int i = 0; i < nLines; i++) {
			string str = lines[i].TrimEnd('\r');
			if (str.StartsWith("#")) {
				string[] words = str.Substring(1).Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
				Scene s = new Scene();
				s.nID = int.Parse(words[0]);
				s.args = new long[words.Length - 1];
				for (int n = 1; n < words.Length; n++)
					s.args[n - 1] = long.Parse(words[n]);
				scenes.Add(s);
			} else if (scenes.Count > 0)
				scenes[scenes.Count - 1].lines.Add(str.StartsWith("\\") ? str.Substring(1) : str);
		}
	}

	public bool readScene(int id) {
		for (int i = 0; i < scenes.Count; i++) {
			if (scenes[i].nID == id) {
				nScene = i;
				nLine = 0;
				return true;
			}
		}
		return false;
	}

	public bool readNextScene() {
		if (nScene + 1 >= scenes.Count)
			return false;
		nScene++;
		nLine = 0;
		return true;
	}

	public long getLongArg(int i) {
		if (nScene >= scenes.Count || i < 0 || i >= scenes[nScene].args.Length)
			return 0;
		return scenes[nScene].args[i];
	}

	public int getIntArg(int i) {
		return (int)getLongArg(i);
	}

	public string readNextLine() {
		if (nScene >= scenes.Count || nLine >= scenes[nScene].lines.Count)
			return string.Empty;
		return scenes[nScene].lines[nLine++];
	}

	/// <summary>
	/// Joins the current scene's lines with '|', the move log's separator, so a log written on one
	/// line or one move a line reads the same.
	/// </summary>
	public string readWholeSceneText() {
		if (nScene >= scenes.Count)
			return string.Empty;
		return string.Join("|", scenes[nScene].lines.ToArray());
	}

	public bool IsEmpty() {
		return scenes.Count == 0;
	}

	public void Clear() {
		scenes.Clear();
		nScene = 0;
		nLine = 0;
	}

	public void Copy(csTextFile src) {
		scenes = new List<Scene>(src.scenes);
		nScene = 0;
		nLine = 0;
	}

	public static string StringToBase64URLSafe(string str) {
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(str)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}
}
