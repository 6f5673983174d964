namespace BxServiceLib.Enums
{
    // The namespace that ConfTests imports; the enumerations it names are kept as constants there.
}
