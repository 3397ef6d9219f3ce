/*
 * File system helpers that list files recursively, pick directories two levels below a root, join
 * path segments and derive a path relative to a directory. The filtered and callback overloads all
 * go through the recursive EnumerateFiles(dir), which lists a directory's own files before
 * descending into each subdirectory in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Torvavel.Extensions
{
    public static class PathExtensions
    {
        public static void EnumerateFiles(this string dir, Predicate<string> filter, Action<string> callback)
        {
            IEnumerable<string> files = EnumerateFiles(dir).Where(path => filter(path));
            foreach (string file in files)
                callback(file);
        }

        public static IEnumerable<string> EnumerateFiles(this string dir, Predicate<string> filter)
        {
            return EnumerateFiles(dir).Where(path => filter(path));
        }

        public static IEnumerable<string> EnumerateFldFilesInSpecificSubDirs(this string dir, Predicate<string> filter, string subdir)
        {
            // Only files under directories exactly two levels below dir whose names match subdir
            // as a search pattern; each matching directory is searched recursively.
            return EnumerateDirectories(dir, subdir).SelectMany(x => EnumerateFiles(x, filter));
        }

        public static IEnumerable<string> EnumerateFiles(this string dir)
        {
            // This level is read at call time; deeper levels are read only as the result is
            // enumerated.
            string[] files = Directory.GetFiles(dir);
            string[] dirs = Directory.GetDirectories(dir);
            return files.Concat(dirs.SelectMany(EnumerateFiles));
        }

        public static IEnumerable<string> EnumerateDirectories(this string dir, string dirSubString)
        {
            return Directory.GetDirectories(dir).SelectMany(x => Directory.GetDirectories(x, dirSubString));
        }

        public static IEnumerable<string> EnumerateDirectories(this string dir)
        {
            return Directory.GetDirectories(dir).SelectMany(Directory.GetDirectories);
        }

        public static string Combine(string root, params string[] items)
        {
            // Folds left with Path.Combine, so a rooted item drops everything before it.
            return items.Aggregate(root, Path.Combine);
        }

        public static string GetRelativePathTo(this string path, string dir)
        {
            if (path == null) throw new ArgumentNullException("path");
            if (dir == null) throw new ArgumentNullException("dir");
            if (!Path.IsPathRooted(path)) throw new ArgumentException("path should be an absolute path.");
            if (!Path.IsPathRooted(dir)) throw new ArgumentException("dir should be an absolute path.");

            if (dir.Length > Path.GetPathRoot(dir).Length) dir = dir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            var relPath = string.Empty;
            // The comparison ignores case; for path C:\data\x\y.txt and dir C:\data it prepends
            // y.txt, then x, giving x\y.txt, and equal inputs give an empty string.
            while (path != null && path.ToLower() != dir.ToLower())
            {
                relPath = Path.Combine(Path.GetFileName(path), relPath);
                path = Path.GetDirectoryName(path);
            }
            if (path == null) throw new ArgumentException("dir should contain path.");
            return relPath;
        }
    }
}
