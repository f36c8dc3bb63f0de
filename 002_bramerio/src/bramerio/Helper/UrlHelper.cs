/*
 * Returns the last path segment of a URL without its final extension.
 */
using System;
using System.Collections.Generic;

namespace bramerio
{
    public class UrlHelper
    {
        public static string GetSha1(string url)
        {
            url = url.Replace('/', '\\');
            string fileName = url.Substring(url.LastIndexOf('\\')+1);
            return fileName.Remove(fileName.LastIndexOf('.'));
        }
    }
}
