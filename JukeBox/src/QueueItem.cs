/// <summary>
/// Pairs one queued song with the album it belongs to.
/// </summary>
public class QueueItem
{
        public Mp3File Mp3File;
        public Mp3Album Mp3Album;
}
