/// <summary>
/// Languages with fixed integer codes. NONE is zero, so it is the enum's default value.
/// </summary>
public enum Language
{
    NONE = 0,
    DE = 1,
    EN = 2,
    ES = 3,
    FR = 4,
    IT = 5,
    PT_BR = 6,
    RU = 7,
    TR = 8
}
