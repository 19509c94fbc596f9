/*
 * Checks that XJson.XEncrypt changes game-file text and that XJson.XDecrypt turns it back into the
 * exact original.
 */
using Xunit;

public class XJsonTests
{
    [Fact]
    public void GameFileTextScrambledWithXEncryptComesBackWhole()
    {
        // The sample mixes Chinese characters, a space, a hyphen, a decimal and an array.
        string json = "{\"name\":\"关卡 1\",\"id\":\"a-b\",\"x\":1.5,\"list\":[1,2,3]}";

        string scrambled = XJson.XEncrypt(json);

        Assert.NotEqual(json, scrambled);
        Assert.Equal(json, XJson.XDecrypt(scrambled));
    }
}
