using Android.StandIn;
using Takuzu.Android;
using Xunit;

namespace Takuzu.Tests
{
	public class AppSmokeTest
	{
		[Fact]
		public void NewGameOpens()
		{
			AppDevice.Start();
			var game = AppDevice.NewGame(Resource.Id.level1Button, Resource.Id.sizeSmallButton);
			Assert.Equal(4, game.currentGame.CurentGame.Size);
			AppDevice.NoErrors();
		}
	}
}
