/*
 * The resource list of version.res: plain UTF-8 text whose first line is the version and whose
 * every further line is one resource path under the data root, e.g. Res/LocalResources/Fbx/A.fbx.
 */
namespace S.Serialize
{
	using System.Collections.Generic;
	using System.Text;
	/// <summary>
	/// StreamRes files are loaded by their suffix; StreamRoot entries count as loaded at once.
	/// </summary>
	public enum ResType
	{
		StreamRes,
		StreamRoot
	}
	public class ResKeyInfo
	{
		/// <summary>
		/// Relative to the data root, starting with Res/.
		/// </summary>
		public string path;
		public ResType resType;
		public string md5;
		public ResKeyInfo(string path, ResType resType, string md5)
		{
			this.path = path;
			this.resType = resType;
			this.md5 = md5;
		}
	}
	public class ResourcesVersionInfo
	{
		public string version;
		public List<ResKeyInfo> keyList = new List<ResKeyInfo>();
		public ResourcesVersionInfo(byte[] bytes)
		{
			string[] lines = Encoding.UTF8.GetString(bytes).Split('\n');
			version = lines[0].Trim();
			for (int i = 1; i < lines.Length; i++)
			{
				string path = lines[i].Trim();
				if (path != string.Empty)
				{
					keyList.Add(new ResKeyInfo(path, ResType.StreamRes, string.Empty));
				}
			}
		}
	}
}
