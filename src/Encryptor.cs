/// <summary>
/// Turns the save text into what is stored on disk and back.
/// </summary>
public interface Encryptor
{
    string Encrypt(string plainText);

    string Decrypt(string cipherText);
}
