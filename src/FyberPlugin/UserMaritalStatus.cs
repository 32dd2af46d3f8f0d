/*
 * Five marital status values, single through engaged, numbered zero to four.
 */
namespace FyberPlugin
{
	public enum UserMaritalStatus
	{
		single,
		relationship,
		married,
		divorced,
		engaged
	}
}
