public enum StreamOverlayBadgeType
{
    FOLLOW,
    STREAMER,
    SUBSCRIBER,
    BITS
}
