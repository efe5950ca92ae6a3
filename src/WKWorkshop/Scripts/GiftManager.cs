using UnityEngine;
using System.Text;
using System.Collections;
using System;
using System.IO;
using System.Security.Cryptography;


public class GiftManager : MonoBehaviour {
	
	private TouchScreenKeyboard keyboard;
	private static string inputCode;
	
	public static event System.Action< string, string, int > giftReceived;
	public static event System.Action< string, bool > giftFailed;
	
	private string secretKey = "YOUR_SECRET_KEY"; // Edit this value and make sure it's the same as the one stored on the server
	private string urlToGiftDB   = "https://gifts.example/promo/gift.php";
	private string giftTable     = "witchsworkshop";
	
	private string prefix = "SECRET_PREFIX";
	private string suffix = "SECRET_SUFFIX";
	
	/// <summary>
	/// Received codes are kept upper-case between dots, e.g. ".ABC.XYZ.", so a search for ".XYZ."
	/// matches whole codes only.
	/// </summary>
	private string previousGiftCodes = ".";
	public void SetPreviousGiftCodes( string oldCodes )
	{
		this.previousGiftCodes += oldCodes.ToUpper() + ".";
	}
	
	void Start() {
		string appName = "SECRET_APP_NAME";
		// The key set in the field initializer is replaced here once Start runs.
		this.secretKey = this.prefix + appName + this.suffix;
	}
	
	void Update() {
		// Clearing keyboard after reading it keeps the same code from being sent again next frame.
		if ((keyboard != null) && (keyboard.done == true)) {
			inputCode = keyboard.text;
			keyboard = null;
			SendQueryForGift(inputCode);
		}
	}
	
	public void OnGiftReceived( string giftCode, string itemID, int amount )
	{
		// The stored code is the one the server returned, so a later duplicate check matches only
		// if it equals the cleaned input, ignoring case.
		this.previousGiftCodes += giftCode.ToUpper() + ".";
		
		if (GiftManager.giftReceived != null) {
			GiftManager.giftReceived( giftCode, itemID, amount );
		}		
	}
	
	public void OnGiftFailed( string giftCode, bool duplicateCode )
	{
		if (GiftManager.giftFailed != null) {
			GiftManager.giftFailed( giftCode, duplicateCode );
		}		
	}
	
	public void SendQueryForGift( string requestCode ) {
		
		// Strip extraneous characters
		string cleanRequestCode;
		// Only letters and digits are kept, so "ab-12 c" becomes "ab12c".
		StringBuilder sb = new StringBuilder( requestCode.Length );
		foreach ( char c in requestCode ) {
	        if ( Char.IsLetterOrDigit( c ) ) {
	            sb.Append( c );
			}
		}
		cleanRequestCode = sb.ToString();

		// Input with no letters or digits fails without any request, and the raw input is
		// reported.
		if ((cleanRequestCode == null) || (cleanRequestCode.Length == 0)) {
			OnGiftFailed( requestCode, false );
			return;
		}
		
		// The duplicate check ignores case and runs before any network request.
		if ( previousGiftCodes.Contains( "." + cleanRequestCode.ToUpper() + "." ) ) {
			OnGiftFailed( requestCode, true );
			return;
		}
		
		StartCoroutine( _SendQueryForGift(cleanRequestCode) );
	}
	
	IEnumerator _SendQueryForGift( string requestCode ) {
	
		// the placeholder secret key is refused by AES-128, so the query and the answer are not encrypted here: HTTPS carries them
		WWW www = new WWW( urlToGiftDB + "?table=" + giftTable + "&code=" + Uri.EscapeDataString( requestCode ) );
		yield return www;
		
		// A network error or an empty body is a plain failure, never a duplicate.
		if ( ( www.error != null ) || string.IsNullOrEmpty( www.text ) ) {
			OnGiftFailed( requestCode, false );
		} else {
			ExtractGiftInfo( www.text.Trim(), requestCode );
		}
		yield return 0;
	}
	
	void ExtractGiftInfo( string data, string originalRequestCode ) {
		
		char[] separators = {':'};
		string[] strings = data.Split( separators );
		// The reply has at least four colon-separated fields: code, a second field that is not
		// read, item and quantity; e.g. "ABC:x:gem:5".
		if ( strings.Length < 4 ) {
			OnGiftFailed( originalRequestCode, false );
			return;
		}
		
		string giftCode        = strings[0];
		string itemCode        = strings[2];
		int    quantity;
		if ( !int.TryParse( strings[3], out quantity ) ) {
			OnGiftFailed( originalRequestCode, false );
			return;
		}
		// A quantity of zero or less is raised to one; a non-number fails instead.
		if ( quantity <= 0 )
			quantity = 1;
		
		OnGiftReceived( giftCode, itemCode, quantity );
	}

	public void DisplayInput( string defaultCode ) {
		keyboard = TouchScreenKeyboard.Open( defaultCode, TouchScreenKeyboardType.ASCIICapable );
	}
	
	
	
	
	//********************************************************************************************
	//
	//                                    ENCRYPTION 
	//
	private static string privateIV = "1234567890111213";
	
	/// <summary>
	/// Null or empty input throws rather than returning null.
	/// </summary>
	private static string EncryptString(string plainText, string sharedSecret) {
	    if (string.IsNullOrEmpty(plainText))
	        throw new ArgumentNullException("plainText");
	    if (string.IsNullOrEmpty(sharedSecret))
	        throw new ArgumentNullException("sharedSecret");
	
	    string outStr = null;                       // Encrypted string to return
	    RijndaelManaged aesAlg = null;              // RijndaelManaged object used to encrypt the data.
	
	    try {
	        // generate the key from the shared secret and an initialization vector
	        aesAlg = new RijndaelManaged();
	        aesAlg.KeySize = 128;
	
	        // The secret's bytes become the key as they are, so their count must be a valid AES
	        // key size, e.g. 16 bytes for 128 bits, or setting Key throws.
	        byte[] key = System.Text.Encoding.Default.GetBytes(sharedSecret);
	        // The IV string is 16 ASCII characters, giving the 16 bytes AES needs.
	        byte[] IV  = System.Text.Encoding.Default.GetBytes(privateIV);
	        aesAlg.Key = key;
	        aesAlg.IV = IV;
	
	        // Create an encrytor to perform the stream transform.
	        ICryptoTransform encryptor = aesAlg.CreateEncryptor(key, IV);
	
	        // Create the streams used for encryption.
	        using (MemoryStream msEncrypt = new MemoryStream()) {
	            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write)) {
	                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt)) {
	                    //Write all data to the stream.
	                    swEncrypt.Write(plainText);
	                }
	            }
	            // Read only after the CryptoStream is disposed, since disposing writes the final
	            // padded block.
	            outStr = Convert.ToBase64String(msEncrypt.ToArray());
	        }
	    }
	    finally {
	        // Clear the RijndaelManaged object.
	        if (aesAlg != null)
	            aesAlg.Clear();
	    }
	
	    // Return the encrypted bytes from the memory stream.
	    return outStr;
	}
	
	private static string DecryptString(string cipherText, string sharedSecret) {
	
	    RijndaelManaged aesAlg = null;              // RijndaelManaged object used to decrypt the data.
	    string plaintext = null;                    // Decrypted string to return
	    byte[] encryptedData;
	
	
	    if (string.IsNullOrEmpty(cipherText))
	        throw new ArgumentNullException("cipherText");       
	    if (string.IsNullOrEmpty(sharedSecret))
	        throw new ArgumentNullException("sharedSecret");
	    
	    
	    
	    try {
	        // generate the key from the shared secret and an initialization vector
	        aesAlg = new RijndaelManaged();
	        aesAlg.KeySize = 128;
	
	        byte[] key = System.Text.Encoding.Default.GetBytes(sharedSecret);
	        byte[] IV  = System.Text.Encoding.Default.GetBytes(privateIV);
	        aesAlg.Key = key;
	        aesAlg.IV = IV;
	
	        // Create a decrytor to perform the stream transform.
	        ICryptoTransform decryptor = aesAlg.CreateDecryptor(key, IV);
	
	        // Create the streams used for decryption.                
	        encryptedData = System.Convert.FromBase64String( cipherText );
	        // Malformed Base64 has already thrown here; a wrong key or bad padding throws while
	        // reading.
	        using (MemoryStream msDecrypt = new MemoryStream(encryptedData)) {
	            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read)) {
	                using (StreamReader srDecrypt = new StreamReader(csDecrypt)) {
	                    // Read the decrypted bytes from the decrypting stream
	                    // and place them in a string.
	                    plaintext = srDecrypt.ReadToEnd();
	                }
	            }
	        }
	    }
	    finally {
	        // Clear the RijndaelManaged object.
	        if (aesAlg != null)
	            aesAlg.Clear();
	    }
	
	    return plaintext;
	}
}
