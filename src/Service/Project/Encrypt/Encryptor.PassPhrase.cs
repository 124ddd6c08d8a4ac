namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Encrypt
{
	internal partial class Encryptor
	{
		/// <summary>
		/// The pass phrase is the plugin's own name, so no setting holds it.
		/// </summary>
		private static string GetPassPhrase() => GlobalConst.NamePlugin;
	}
}
