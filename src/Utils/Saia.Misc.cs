/*
 * Splits a path into its root and its separator-delimited parts, and joins such a list back into
 * one path.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ElveRo.Evvotor.Converter.Utils
{
    public static class Misc
    {
        #region Public Functions

        public static List<String> SplitFileName(String fileName)
        {
            List<String> list = new List<String>();
            if (fileName.Length > 0)
            {
                // Get the root
                String root = Path.GetPathRoot(fileName);
                list.Add(root);

                // Cut the root
                String tmp = fileName.Substring(root.Length);
                // On Windows, "C:\a\b.txt" gives "C:\", "a" and "b.txt". An empty name gives an
                // empty list.
                list.AddRange(tmp.Split(Path.DirectorySeparatorChar));
            }
            return list;
        }

        public static String MergeFileName(List<String> paths)
        {
            String s = paths[0];
            
            // This removes the first item from the caller's own list, which is one element shorter
            // afterwards.
            paths.RemoveAt(0);
            
            s = s + String.Join(Path.DirectorySeparatorChar.ToString(), paths.ToArray());
            
            return s;
        }

        #endregion
    }
}
