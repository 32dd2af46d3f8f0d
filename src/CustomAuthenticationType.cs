/// <summary>
/// Byte-sized authentication kinds; None is 255, the largest byte value, set apart from the others
/// at zero to two.
/// </summary>
public enum CustomAuthenticationType : byte
{
	Custom = 0,
	Steam = 1,
	Facebook = 2,
	None = byte.MaxValue
}
