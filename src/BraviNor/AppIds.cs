/*
 * Other apps whose presence the game can ask about; each implementation maps them to its
 * platform's package id.
 */


namespace BraviNor
{
	public enum AppIds
	{
		Facebook,
		Twitter,
		VK,
		Crystalux
	}
}
