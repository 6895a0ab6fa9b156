// Stand-in for the I2 Localization library (I2.Loc): named parameters that fill the {[NAME]} places of the Localize on the same object.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LocalizationParamsManager : MonoBehaviour
    {
        [System.Serializable]
        public struct ParamValue
        {
            public string Name;
            public string Value;
        }

        [SerializeField] private List<ParamValue> _Params = new List<ParamValue>();

        public void SetParameterValue(string paramName, string value, bool localize = true)
        {
            int index = _Params.FindIndex(p => p.Name == paramName);
            ParamValue entry = new ParamValue { Name = paramName, Value = value };
            if (index >= 0)
            {
                _Params[index] = entry;
            }
            else
            {
                _Params.Add(entry);
            }

            if (localize)
            {
                foreach (Localize target in GetComponents<Localize>())
                {
                    target.OnLocalize(true);
                }
            }
        }

        // Null when the parameter was never set.
        public string GetParameterValue(string paramName)
        {
            int index = _Params.FindIndex(p => p.Name == paramName);
            return index >= 0 ? _Params[index].Value : null;
        }

        internal string ApplyParameters(string translation)
        {
            if (translation == null)
            {
                return null;
            }
            foreach (ParamValue p in _Params)
            {
                translation = translation.Replace("{[" + p.Name + "]}", p.Value);
            }
            return translation;
        }
    }
}
