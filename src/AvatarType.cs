public enum AvatarType
{
    OWL,
    DOG,
    FROG,
    CAT,
    BEAR
}
