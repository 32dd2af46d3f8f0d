/*
 * Two connection kinds a user can report: wifi and three_g.
 */
namespace FyberPlugin
{
	public enum UserConnection
	{
		wifi,
		three_g
	}
}
