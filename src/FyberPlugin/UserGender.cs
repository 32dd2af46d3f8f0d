/*
 * Three gender values: male, female and other, numbered zero to two.
 */
namespace FyberPlugin
{
	public enum UserGender
	{
		male,
		female,
		other
	}
}
