/*
 * Hashes a password's UTF-8 bytes with SHA-256, Base64-encodes the 32-byte digest and URL-escapes
 * the result.
 */
using UnityEngine;
using System.Security.Cryptography; 
using System.Text; 

public class scr_PasswordEnc : MonoBehaviour { 

	public static string	GetEncPassword( string arg_OriginPassword ){
			SHA256	tmp_Sha		= SHA256.Create();
			UTF8Encoding	tmp_Enc	= new UTF8Encoding();
			byte[]	tmp_Source	= tmp_Enc.GetBytes( arg_OriginPassword );
			byte[]	tmp_Des	 	= tmp_Sha.ComputeHash( tmp_Source );
			string 	tmp_EncVal	= System.Convert.ToBase64String( tmp_Des );

			// Escaping turns the Base64 '+', '/' and '=' characters into percent sequences.
			return WWW.EscapeURL( tmp_EncVal );
		}
}
