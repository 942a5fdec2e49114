/*
 * Groups songs under an album number and name; CompareTo sorts albums alphabetically by AlbumName.
 */
using System.Collections.Generic;
using System;

public class Mp3Album : IComparable
{
    public int AlbumNumber;
    public string AlbumName = string.Empty;
    public List<Mp3File> SongList = new List<Mp3File>();

    public int CompareTo(object obj)
    {
        return AlbumName.CompareTo(((Mp3Album)obj).AlbumName);
    }
}
