/*
 * Starts the program by running the game, disposing it when Run returns or throws.
 */
namespace Star_Miner
{
	static class Program
	{
		static void Main(string[] args)
		{
			using (StarMinerGame game = new StarMinerGame())
			{
				game.Run();
			}
		}
	}
}
