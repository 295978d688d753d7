/*
 * Reads a fixed save text through the game's save parser and checks that writing it back gives the
 * very same string. It then breaks one attribute or version number at a time and checks that the
 * parser gives null.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace Dungeon.Tests
{
	public class SaveTests
	{
		private const string SAVE =
			"<save version=\"1\">" +
			"<player version=\"1\" name=\"Hobart\" lineage=\"Human\" sex=\"MALE\" hand=\"RIGHT\" vocation=\"Fighter\" experience=\"750\">" +
			"<plunders>" +
			"<plunder version=\"1\" type=\"Potion\" variant=\"PotionEmpty\" degrade=\"0\" uses=\"3\" silver=\"0\" gold=\"0\" ruby=\"0\" />" +
			"<plunder version=\"1\" type=\"Primary\" variant=\"ShortSword\" degrade=\"5\" uses=\"0\" silver=\"0\" gold=\"0\" ruby=\"0\" />" +
			"</plunders>" +
			"<skillWeak version=\"1\" type=\"SkillAssault\" variant=\"Bash\" degrade=\"0\" uses=\"0\" silver=\"0\" gold=\"0\" ruby=\"0\" />" +
			"</player>" +
			"<academy diploma=\"False\" I0=\"3\" I1=\"1\" I2=\"0\" I3=\"0\" I4=\"0\" I5=\"0\" I6=\"0\" I7=\"0\" I8=\"0\" />" +
			"<dungeons lastMap=\"AcademyMap\"><dungeon version=\"1\" location=\"Crypt\" stars=\"2\" /></dungeons>" +
			"</save>";

		/// <summary>
		/// LoadXml throws on malformed text, so only well-formed variants reach the game's parser.
		/// </summary>
		private static GameSave Parse(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return GameSave.ParseXml(doc.DocumentElement);
		}

		[Fact]
		public void GameSaveIsWrittenBackAsItWasRead()
		{
			using Game game = new Game();
			GameSave save = Parse(SAVE);
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(save.GetXml(doc));
			// The whole string is compared, so attribute order, self-closing tags and the absence
			// of whitespace in SAVE must all come back unchanged.
			Assert.Equal(SAVE, doc.OuterXml);
		}

		[Theory]
		[InlineData("experience=\"750\"", "")]
		[InlineData("I8=\"0\"", "")]
		[InlineData("<save version=\"1\">", "<save version=\"2\">")]
		[InlineData("<dungeon version=\"1\"", "<dungeon version=\"0\"")]
		public void GameSaveWithAMissingAttributeOrAnotherVersionIsRejected(string part, string replacement)
		{
			using Game game = new Game();
			// Dropping the experience value or the last academy slot, or changing the save or
			// dungeon version, must each give null and not a partial save.
			Assert.Null(Parse(SAVE.Replace(part, replacement)));
		}
	}
}
