using uJOpsWK3254iGNe6623BCbHs6602QhqikoQ;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CryptTests
{
    // J35: both ciphers give back the text they were given, and need a key.
    [Fact]
    public void EncryptAndAesRoundTripAndRefuseAnEmptyKey()
    {
        string secret = Crypt.Encrypt("wolf 100", "key");
        Assert.NotEqual("wolf 100", secret);
        Assert.Equal("wolf 100", Crypt.Decrypt(secret, "key"));

        string aes = Crypt.AESEncrypt("wolf 100", "key");
        Assert.NotEqual(aes, Crypt.AESEncrypt("wolf 100", "key"));
        Assert.Equal("wolf 100", Crypt.AESDecrypt(aes, "key"));

        Assert.Null(Crypt.Encrypt("wolf 100", ""));
        Assert.Null(Crypt.AESDecrypt(aes, null));
    }
}
