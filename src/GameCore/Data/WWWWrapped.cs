/*
 * Holds a URL but loads nothing: isDone always reports false and texture is always null.
 */
using System;
using UnityEngine;

namespace GameCore.Data
{
	public class WWWWrapped : IDisposable
	{
		private string url;
		public WWWWrapped(string url)
		{
			this.url = url;
		}

		public bool isDone       { get { return false; } }
		public Texture2D texture { get { return null; } }

		public void Dispose()
		{
		}
	}
}
