/*
 * Drives a UI Text from text ids so it can be redrawn when the language changes. SetText and
 * SetTextRaw clear any stored format, while SetTextFormatId remembers the format id and its
 * arguments. UpdateText replays whichever of these was used last. It runs on a language change,
 * and on activation when autoSetText is on and textId is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Framework {
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("Framework/UI/TextCtrl", 100)]
    public class TextCtrl : BaseCtrl
    {
        public Text _t;
        public string textId = string.Empty;
        public bool autoSetText = true;

        private string formatId;
        private object[] args;

        /// <summary>
        /// Finds the Text component lazily when the serialized field is empty.
        /// </summary>
        public Text t
        {
            get
            {
                if (!_t)
                {
                    _t = GetComponent<Text>();
                }
                return _t;
            }
        }

        public void SetTextRaw(string s)
        {
            textId = string.Empty;
            t.text = s;
            ResetFormat();
        }

        public void SetText(string id)
        {
            textId = id;
            t.SetText(id);
            ResetFormat();
        }

        public void SetText(int id)
        {
            this.SetText(id.ToString());
        }

        public void SetTextFormatId(string formatId, params object[] args)
        {
            this.formatId = formatId;
            this.args = args;
            // The format string comes from Common.String for the id. textId is left untouched, so
            // SetTextFormat reuses the current textId as the format id.
            var s = string.Format(Common.String(formatId), args);
            t.text = s;
        }

        public void SetTextFormatId(int formatId, params object[] args)
        {
            this.SetTextFormatId(formatId.ToString(), args);
        }
        
        public void SetTextFormat(params object[] args)
        {
            this.SetTextFormatId(textId, args);
        }

        public void UpdateText()
        {
            // A null formatId means the last call was SetText or SetTextRaw; a raw text has no id
            // and stays as it is.
            if (formatId != null)
            {
                this.SetTextFormatId(formatId, args);
            }
            else if (textId.Length > 0)
            {
                this.SetText(textId);
            }
        }

        protected override void Init()
        {
            base.Init();
            if (!_t)
                _t = GetComponent<Text>();
        }

        protected override void Active()
        {
            base.Active();
            // Only textId is checked here, so a component set only through SetTextFormatId, with
            // an empty textId, is not refreshed on activation.
            if(autoSetText && textId.Length > 0)
                UpdateText();
        }

        protected override void OnChangeLanguage(object[] args)
        {
            UpdateText();
        }

        void ResetFormat()
        {
            formatId = null;
            args = null;
        }

    }
}
