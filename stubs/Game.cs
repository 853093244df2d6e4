// Stands in for a running Unity game: compiled into a file named UnityPlayer.dll and run
// with mono, it only waits.
class Game
{
	static void Main()
	{
		System.Threading.Thread.Sleep(-1);
	}
}
