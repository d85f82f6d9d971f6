// Stand-in for UCSS's Common helpers (outside library): Md5Sum gives the lower-case hex MD5 of the UTF-8 string.
using System.Security.Cryptography;
using System.Text;

namespace Ucss
{
	public class Common
	{
		public static string Md5Sum(string strToEncrypt)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(strToEncrypt));
			StringBuilder hex = new StringBuilder();
			foreach (byte b in hash)
				hex.Append(b.ToString("x2"));
			return hex.ToString();
		}
	}
}
