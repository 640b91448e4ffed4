using System.Text;
using System.Security.Cryptography;

namespace GameCore.Tools
{
	public static class MD5Util
	{
		/// <summary>
		/// MD5加密
		/// </summary>
		/// <param name="data">需要加密的字符串</param>
		/// <returns>返回一个小写的字符串</returns>
		public static string GetMD5(string data)
		{
			var md5 = new MD5CryptoServiceProvider();
			var bytes = Encoding.UTF8.GetBytes(data);
			var computeBytes = md5.ComputeHash(bytes);
			var stringBuilder = new StringBuilder();
			for (int i = 0; i < computeBytes.Length; i++)
			{
				// "x2" pads each byte to two lowercase hex digits, so the 16-byte hash always
				// gives 32 characters.
				stringBuilder.Append(computeBytes[i].ToString("x2"));
			}
			return stringBuilder.ToString();
		}
	}
}
