/*
 * Maps a case-insensitive "md5" or "sha256" to a new hasher; any other name logs an error and
 * returns null.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

namespace Framework
{
    public class HashFactory
    {
        public static BaseHash Create(string name)
        {
            BaseHash c = null;
            switch (name.ToLower())
            {
                case "md5":
                    c = new MD5Hash();
                    break;
                case "sha256":
                    c = new SHA256Hash();
                    break;
            }
            if (c == null)
            {
                Debug.LogError("hash type " + name + " not found.");
                return null;
            }
            return c;
        }
    }
}
