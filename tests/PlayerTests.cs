using NormeZa.Code;
using Xunit;

namespace NormeZa.Tests
{
    public class PlayerTests : MediaCenterTest
    {
        readonly Player player = new Player();

        public PlayerTests()
        {
            SaveAccount(Running.Username, Running.PasswordHash);
        }

        [Fact]
        public void ArtistStationQueuesTheServicesUrlsThenGoesFullScreenAndCloses()
        {
            using (Running.Radio())
            {
                Assert.False(player.Play(null, new Settings().PlayArtistMcmlString, "CHER"));
            }
            Assert.Equal(new[]
            {
                "Media Center: PlayMedia Audio http://localhost/music/Believe.mp3 addToQueue=False",
                "Media Center: PlayMedia Audio http://localhost/music/Strong-Enough.mp3 addToQueue=True",
                "Media Center: GoToFullScreen",
                "Media Center: CloseApplication"
            }, Printed);
        }

        [Fact]
        public void TagStationAsksForTheTagsTracks()
        {
            using (Running.Radio())
            {
                player.Play(null, "Tag", "dance");
            }
            Assert.Equal("Media Center: PlayMedia Audio http://localhost/music/Believe.mp3 addToQueue=False", Printed[0]);
            Assert.Equal("Media Center: PlayMedia Audio http://localhost/music/Blue-Monday.mp3 addToQueue=True", Printed[1]);
        }

        [Fact]
        public void BlankNameShowsTheDialogAndAsksNothing()
        {
            // A name of only spaces shows the dialog, and nothing else is printed.
            Assert.False(player.Play(null, "Tag", "  "));
            Assert.Equal(new[] { "Media Center: Dialog 'NormeZa': Please enter something to play!" }, Printed);
        }

        [Fact]
        public void WrongAccountShowsTheServicesMessageAndReturnsTrue()
        {
            SaveAccount(Running.Username, "wrong");
            using (Running.Radio())
            {
                // The service answers 403 with a description that starts with "Logon failed". The
                // dialog shows that text, and Play returns true rather than false.
                Assert.True(player.Play(null, "Tag", "pop"));
            }
            Assert.Equal(new[] { "Media Center: Dialog 'NormeZa': Logon failed: unknown username or password" }, Printed);
        }

        [Fact]
        public void ServiceNotRunningShowsADialogAndQueuesNothing()
        {
            Assert.False(player.Play(null, "Tag", "pop"));
            // Exactly one line is printed, the dialog; its message text is not pinned here.
            Assert.StartsWith("Media Center: Dialog 'NormeZa': ", Assert.Single(Printed));
        }

        [Fact]
        public void CanPlayNeedsBothTheUsernameAndThePasswordHash()
        {
            Assert.True(player.CanPlay);
            // One line leaves the hash missing, and an empty first line leaves the username empty.
            // Options gives null in both cases, and CanPlay is false.
            SaveAccount(Running.Username);
            Assert.False(player.CanPlay);
            SaveAccount("", Running.PasswordHash);
            Assert.False(player.CanPlay);
        }

        [Fact]
        public void ShowQueueGoesToThePage()
        {
            player.ShowQueue("Queue.mcml");
            Assert.Equal(new[] { "Media Center: GoToPage Queue.mcml" }, Printed);
        }

        [Fact]
        public void TracksListsNoTracksBeforeAnyAreAdded()
        {
            Assert.Empty(player.Tracks);
        }
    }
}
