/*
 * Checks model and component rules directly: three FromJson entry points parse feed text, and a
 * Harness-built scene supplies the sprite loader. The icon lookup is tested on odd type strings,
 * and a colour is round-tripped through its printed string form.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    // The rules the jobs rest on in the models and components: feed parsing, sprite lookup, colour strings.
    public class ModelRulesTests
    {
        [Fact]
        public void FeedParsing_GroundAltitudeEmergencyAndUnknownValues()
        {
            // The first aircraft gives its altitude as the text "ground" and the second as a
            // number, so AltBaro is read through its enum branch for one and its Integer branch
            // for the other; "new_kind" and "Z9" are unknown values that must not stop the parse.
            var data = AdsbExchangeApi.XsApiData.FromJson("{\"now\":1,\"aircraft\":[{\"hex\":\"a1\",\"type\":\"new_kind\"," +
                "\"alt_baro\":\"ground\",\"emergency\":\"none\"},{\"hex\":\"a2\",\"alt_baro\":12000,\"emergency\":\"general\"," +
                "\"category\":\"Z9\"}]}");
            Assert.Equal("Ground", data.Aircraft[0].AltBaro.Value.Enum.ToString());
            Assert.Equal("None", data.Aircraft[0].Emergency.ToString());
            Assert.Equal(12000, data.Aircraft[1].AltBaro.Value.Integer);
            Assert.Equal("General", data.Aircraft[1].Emergency.ToString());
            // A null "ac" array with total 0 must come back as an empty collection, since
            // Assert.Empty throws on null.
            Assert.Empty(AdsbXsApiV2Data.XsApiV2Data.FromJson("{\"ac\":null,\"total\":0}").Ac);
            Assert.Single(ADSBFeeder.DirectFeedReturn.FromJson("{\"now\":1,\"aircraft\":[{\"hex\":\"a1\",\"alt_baro\":\"ground\"}]}").Aircraft);
        }

        [Fact]
        public void UnknownTypeGetsAnExistingSprite_SavedColourStringReadsBack()
        {
            using var h = new Harness();
            var loader = Object.FindObjectOfType<AcIconSpriteSheetLoader>();
            // Each type, including unknown and bracketed ones, must map to an icon number whose
            // sheet-name_number key exists in the sprite dictionary.
            foreach (string type in new[] { "ZZZZ", "[ NA ]", "C17" })
                Assert.True(loader.AcTypeIconSprites.ContainsKey(loader.adsbxSpriteSheetName + "_" + loader.GetIconNumberFromAcType(type)));
            Assert.NotEqual(loader.GetIconNumberFromAcType("ZZZZ"), loader.GetIconNumberFromAcType("C17"));

            var colour = new Color(0.125f, 0.5f, 0.875f, 1f);
            // Comparing printed strings checks the round trip at the three decimals Color.ToString
            // prints.
            Assert.Equal(colour.ToString(), new ACTraceDraw().ParseColorString(colour.ToString()).ToString());
        }
    }
}
