/*
 * Defines three named integer options, numbered 0 to 2, for which objects get collected.
 */
namespace UnityEngine.AI
{
	public enum CollectObjects
	{
		All = 0,
		Volume = 1,
		Children = 2,
	}
}
