/*
 * XORs UTF-8 bytes with a repeating key and wraps the result in Base64. XOR reverses itself, so
 * one private routine serves both directions. Key is a new GUID each time the type loads, so
 * Encode output decodes only within the same run. Encrypt and Decrypt take a caller's key instead.
 */
using System;
using System.Text;
using UnityEngine;

public class SimpleEcoding {
	
	public static byte[] Key = Guid.NewGuid().ToByteArray();

	public static string Encode(string value) {
		return Convert.ToBase64String(
			Encode(Encoding.UTF8.GetBytes(value), Key));
	}

	public static string Decode(string value) {
		return Encoding.UTF8.GetString(
			Encode(Convert.FromBase64String(value), Key));
	}

	public static string Encrypt(string value, string key) {
		return Convert.ToBase64String(
			Encode(Encoding.UTF8.GetBytes(value), Encoding.UTF8.GetBytes(key)));
	}

	public static string Decrypt(string value, string key) {
		return Encoding.UTF8.GetString(
			Encode(Convert.FromBase64String(value), Encoding.UTF8.GetBytes(key)));
	}

	private static byte[] Encode(byte[] bytes, byte[] key) {
		// j cycles through the key, so a 3-byte key uses indices 0, 1, 2, 0 and so on. The input
		// array is changed in place and returned.
		for (int i = 0, j = 0; i < bytes.Length; i++) {
			bytes[i] ^= key[j];
			if (++j == key.Length) j = 0;
		}
		return bytes;
	}
}
