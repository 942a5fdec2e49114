/*
 * Holds one song's path, tag text, TagLib data and owning album; CompareTo sorts songs by
 * SongTitle.
 */
using System;
using TagLib;

public class Mp3File : IComparable
{
    public int SongNumber;
    public string FileName = string.Empty;
    public string SongTitle = string.Empty;
    public string AlbumName = string.Empty;
    public string Artist = string.Empty;
    public string Genre = string.Empty;
    public TagLib.File Mp3Data;
    public Mp3Album ParentAlbum;

    public Mp3File()
    {

    }
    /// <summary>
    /// The album name is the file's parent folder: "a/Rock/Best/01.mp3" gives "a/Rock/Best" and
    /// then "Best" (with '/' as separator). The path must contain a separator, or the first
    /// Substring throws.
    /// </summary>
    public Mp3File(string p_fileName)
    {
        FileName = p_fileName;
        //Get The Album Name, It Is The Folder The File Is In
        AlbumName = p_fileName.Substring(0, p_fileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
        AlbumName = AlbumName.Substring(AlbumName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
    }

    public int CompareTo(object obj)
    {
        return SongTitle.CompareTo(((Mp3File)obj).SongTitle);
    }
}
