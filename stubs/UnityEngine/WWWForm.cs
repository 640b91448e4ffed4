// Stand-in for the Unity engine (networking): WWWForm, a form body, URL-encoded or, once
// binary data is added, multipart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Collects form fields in four parallel lists kept in step by every Add call. The first
    /// AddBinaryData switches the whole form to multipart, so both headers and data must be read
    /// after all fields are added. headers gives the matching Content-Type, with the boundary fixed
    /// per instance. data writes either multipart sections or UTF-8 name=value pairs joined by
    /// '&amp;'.
    /// </summary>
    public class WWWForm
    {
        private readonly List<string> m_Names = new List<string>();
        private readonly List<byte[]> m_Values = new List<byte[]>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_Types = new List<string>();
        private readonly string m_Boundary = "----" + Guid.NewGuid().ToString("N");
        private bool m_Multipart;

        public void AddField(string fieldName, string value)
        {
            AddField(fieldName, value, Encoding.UTF8);
        }

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName);
            m_Values.Add(e.GetBytes(value ?? ""));
            m_FileNames.Add(null);
            m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            AddBinaryData(fieldName, contents, null, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            AddBinaryData(fieldName, contents, fileName, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            m_Names.Add(fieldName);
            m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var result = new Dictionary<string, string>();
                result["Content-Type"] = m_Multipart
                    ? "multipart/form-data; boundary=\"" + m_Boundary + "\""
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                var stream = new MemoryStream();
                if (m_Multipart)
                {
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        Write(stream, "--" + m_Boundary + "\r\n");
                        string disposition = "Content-Disposition: form-data; name=\"" + m_Names[i] + "\"";
                        if (m_FileNames[i] != null)
                            disposition += "; filename=\"" + m_FileNames[i] + "\"";
                        Write(stream, disposition + "\r\n");
                        Write(stream, "Content-Type: " + m_Types[i] + "\r\n\r\n");
                        stream.Write(m_Values[i], 0, m_Values[i].Length);
                        Write(stream, "\r\n");
                    }
                    Write(stream, "--" + m_Boundary + "--\r\n");
                }
                else
                {
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0)
                            Write(stream, "&");
                        Write(stream, Escape(m_Names[i]) + "=" + Escape(Encoding.UTF8.GetString(m_Values[i])));
                    }
                }
                return stream.ToArray();
            }
        }

        // URL-escapes the text as a form value (spaces become '+').
        internal static string Escape(string s)
        {
            return System.Net.WebUtility.UrlEncode(s ?? "");
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
