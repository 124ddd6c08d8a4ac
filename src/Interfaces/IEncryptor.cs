/*
 * Contract for reversible string encryption, plus a check whether a text is already encrypted.
 */
namespace Resto.Front.Api.ETimsFiscalPlugin.Interfaces
{
    internal interface IEncryptor
    {
        string Encrypt(string plainText);
        string Decrypt(string cipherText);
        bool IsEncrypt(string cipherText);
    }
}
