/*
 * Debug helpers. The component shows the device accelerometer reading on a UI Text every frame. It
 * can also find the largest UTF-16 code unit in a charset text asset, using two static converters
 * that write each char's code unit in hex.
 */
using Weltavex;
using UnityEngine;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;
using System;

namespace Weltavex
{
    public class Test : MonoBehaviour
    {
        #region Public Property

        public Text text;
        public TextAsset charset;

        #endregion
        #region Private Method

        public static string StringToUnicode(string s)
        {
            char[] charbuffers = s.ToCharArray();
            byte[] buffer;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < charbuffers.Length; i++)
            {
                buffer = System.Text.Encoding.Unicode.GetBytes(charbuffers[i].ToString());
                sb.Append(string.Format("\\u{0:X2}{1:X2}", buffer[1], buffer[0]));
            }
            return sb.ToString();
        }

        public static int StringToUnicodeInt(string s)
        {
            char[] charbuffers = s.ToCharArray();
            byte[] buffer;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < charbuffers.Length; i++)
            {
                buffer = System.Text.Encoding.Unicode.GetBytes(charbuffers[i].ToString());
                sb.Append(string.Format("{0:X2}{1:X2}", buffer[1], buffer[0]));
            }
            return int.Parse(sb.ToString(), System.Globalization.NumberStyles.HexNumber);
        }

        private void FindMaxArabic()
        {
            int m = 0;
            for (int i = 0; i < charset.text.Length; i++)
            {
                // Each character is converted on its own, so m ends as the largest code unit. It
                // is logged first in decimal, then in hex.
                int t = StringToUnicodeInt(charset.text.Substring(i, 1));
                if (t > m) m = t;
            }
            Debug.Log(m);
            Debug.Log(Convert.ToString(m, 16));
        }

        private void OnTriggerEnter(Collider collider)
        {
            Debug.Log("xxx");
        }

        #endregion

        #region Unity Lifecycle

        private void Start()
        {
        }

        private void Update()
        {
            text.text = Input.acceleration.ToString();


        }

        #endregion

        #region Test

        public enum Status
        {
            Run = 0,
            walk = 1,
            weak = 2
        }

        public class C
        {
            public float f;

            public C(C t)
            {

            }

            public C(float f)
            {
                this.f = f;
            }
        }

        public class P
        {
            public C c;
            /// <summary>
            /// P keeps the reference to the C it is given rather than building its own.
            /// </summary>
            public P(C c)
            {
                this.c = c;
            }
        }

        #endregion
    }
}
