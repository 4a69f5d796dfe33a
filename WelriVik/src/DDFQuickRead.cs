    /*
     * Reads a few header attributes from a signed drive definition file without building the full
     * definition. Setting Filename in the constructor triggers GetInformationFromDDF. That method
     * deserialises the file and checks its signature against the app's RSA public key. Only when
     * the signature holds does it keep the decoded text in xmlDoc and parse the opening
     * DriveDefinition element. Any exception there is swallowed, leaving the properties at their
     * defaults, and Definition parses the whole kept text on first access and caches the result.
     */
    using System;
    using System.Collections.Generic;
    using WelriVik.Parameter;

namespace WelriVik
{
    public class DdfQuickRead
    {

        public DdfQuickRead (string Filename)
        {
            this.Filename = Filename;
        }
        private string _Filename;
        public string Filename
        {
            get { return _Filename; }
            // This private setter has a side effect: every assignment re-reads the file.
            private set
            {
                _Filename = value;
                GetInformationFromDDF();
            }
        }


        /// <summary>
        /// Set only after the signature check passes, even if parsing the attributes later throws,
        /// so IsValid can be true while some properties are unset.
        /// </summary>
        private string xmlDoc;
        void GetInformationFromDDF()
        {
            try
            {
               WelriVik.Downloads.SignedDataTransfer sigDataTrans = WelriVik.Downloads.SignedDataTransfer.Deserialize(Filename);

                sigDataTrans.SetKey(Globalisation.APP_Resource.RSA_PublicKey);

                if (sigDataTrans.ValidSignature()) // only read file if the signature provided is valid
                {
                    // Below section of code to clean out any XML errors within DDF file to ensure that it can be easily read & modified by downstream operations
                    // ---------------------------------------------------------------------------
                    string xmlString = xmlDoc = System.Text.Encoding.UTF8.GetString(sigDataTrans.Data);
                    string badLineStartsWith = @"<?xml version=""1.0"" encoding=""utf-8""?>" + "\r\n";
                    if (xmlString.StartsWith(badLineStartsWith))
                    {
                        // Removes the declaration and the "\r" but keeps the "\n", so the
                        // remaining text starts with a line break.
                        int badLineLength = badLineStartsWith.Length - 1;
                        xmlString = xmlString.Remove(0, badLineLength);
                    }
                    // ---------------------------------------------------------------------------
                    string subString = xmlString.Substring(xmlString.IndexOf("<DriveDefinition"), xmlString.IndexOf("<paramSet") - xmlString.IndexOf("DriveDefinition"));

                    // Inserting "/" before the first ">" closes the element on itself so it parses
                    // without its children; the example becomes "<DriveDefinition a=\"1\"/>\r".
                    System.Xml.Linq.XElement xmlElements = System.Xml.Linq.XElement.Parse(subString.Insert(subString.IndexOf(">"), "/"));

                    if (xmlElements.Attribute("firmwareVersion") != null)
                    {
                        // Parsed with the invariant culture, so "1.23" means the same in every
                        // locale. NumberStyles.Any also accepts signs, thousands separators and
                        // currency symbols.
                        FirmwareVersion = (decimal.Parse((string)xmlElements.Attribute("firmwareVersion"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    if (xmlElements.Attribute("outputPhases") != null)
                    {
                        // The explicit XAttribute casts throw on text that is not a valid int or
                        // bool, and the catch then leaves this and any later attributes unset.
                        OutputPhases = (int)xmlElements.Attribute("outputPhases");
                    }
                    if (xmlElements.Attribute("driveID") != null)
                    {
                        DriveId = (string)xmlElements.Attribute("driveID");
                    }
                    if (xmlElements.Attribute("driveTypeCode") != null)
                    {
                        // driveTypeCode is hex text read by DDF_functions.ParseHexValue.
                        DriveTypeCode = DDF_functions.ParseHexValue((string)xmlElements.Attribute("driveTypeCode"));
                    }
                    if (xmlElements.Attribute("fileVersion") != null)
                    {
                        DriveFileVersion = (int)xmlElements.Attribute("fileVersion");
                    }
                    if (xmlElements.Attribute("isBluetoothBuiltIn") != null)
                    {
                        IsBleBuiltIn = (bool)xmlElements.Attribute("isBluetoothBuiltIn");
                    }
                    if (xmlElements.Attribute("defaultParameterIndex") != null)
                    {
                        DefaultParameterIndex = (int)xmlElements.Attribute("defaultParameterIndex");
                    }
                }

            }
            catch
            {
                
            }
        }

        public int DriveFileVersion { get; private set; }
        public decimal FirmwareVersion { get; private set; }
        public int OutputPhases { get; private set; }
        public string DriveId { get; private set; }
        public int DriveTypeCode { get; private set; }

        /// <summary>True when the file's signature held, so its definition was read.</summary>
        public bool IsValid => xmlDoc != null;
        public bool IsBleBuiltIn { get; private set; }
        /// <summary>
        /// The definition's defaultParameterIndex; -1 when it names none.
        /// </summary>
        public int DefaultParameterIndex { get; private set; } = -1;

        /// <summary>
        /// Parses the whole kept text, declaration included, since xmlDoc was stored before
        /// trimming.
        /// </summary>
        private void GetDDF()
        {
            if (xmlDoc == null) return;
            DDF_functions ddf_functions = new DDF_functions();
            _definition = ddf_functions.GetDriveDefinition(System.Xml.Linq.XDocument.Parse(xmlDoc));
        }

        DriveDefinition _definition;
        public DriveDefinition Definition
        {
            get
            {
                // Caches the first non-null result. While xmlDoc is null, GetDDF returns at once
                // and every access yields null.
                if (_definition == null)
                {
                    GetDDF();
                }
                return _definition ;
            }
        }
    }
}
