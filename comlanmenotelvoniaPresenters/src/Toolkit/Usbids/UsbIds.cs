using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace com.lanmeno.telvonia.Toolkit.Usbids
{
    /// <summary>
    /// Names of USB vendors, products, classes, subclasses and protocols, read from files in the
    /// usb.ids format: "vvvv  vendor" lines with "\tpppp  product" lines under them, and
    /// "C cc  class" lines with "\tss  subclass" and "\t\tpp  protocol" lines under them. Both
    /// files are read the same way, so either may hold either list; a missing file adds nothing.
    /// </summary>
    public class UsbIds
    {
        private readonly Dictionary<int, string> _vendors = new Dictionary<int, string>();
        private readonly Dictionary<int, string> _products = new Dictionary<int, string>();
        private readonly Dictionary<int, string> _classes = new Dictionary<int, string>();
        private readonly Dictionary<int, string> _subClasses = new Dictionary<int, string>();
        private readonly Dictionary<int, string> _protocols = new Dictionary<int, string>();

        public UsbIds(string usbIdsFile, string classFile)
        {
            Load(usbIdsFile);
            Load(classFile);
        }

        public string GetVendorName(int vid)
        {
            return Find(_vendors, vid);
        }

        public string GetProductName(int vid, int pid)
        {
            return Find(_products, (vid << 16) | pid);
        }

        public string GetClassName(int cls)
        {
            return Find(_classes, cls);
        }

        public string GetSubClassName(int cls, int sub)
        {
            return Find(_subClasses, (cls << 8) | sub);
        }

        public string GetProtocolName(int cls, int sub, int prot)
        {
            return Find(_protocols, (cls << 16) | (sub << 8) | prot);
        }

        private static string Find(Dictionary<int, string> names, int key)
        {
            return names.TryGetValue(key, out var name) ? name : null;
        }

        /// <summary>
        /// A line without a tab opens a section: a vendor, a class ("C "), or any other usb.ids
        /// list, whose indented lines are skipped. Comments and blank lines are skipped.
        /// </summary>
        private void Load(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            int vendor = -1;
            int cls = -1;
            int subClass = -1;

            foreach (var line in File.ReadLines(fileName))
            {
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }

                if (line.StartsWith("\t\t"))
                {
                    if (cls >= 0 && subClass >= 0 && TryParse(line.Substring(2), 2, out var protocol, out var name))
                    {
                        _protocols[(cls << 16) | (subClass << 8) | protocol] = name;
                    }
                }
                else if (line[0] == '\t')
                {
                    if (vendor >= 0 && TryParse(line.Substring(1), 4, out var product, out var name))
                    {
                        _products[(vendor << 16) | product] = name;
                    }
                    else if (cls >= 0 && TryParse(line.Substring(1), 2, out subClass, out name))
                    {
                        _subClasses[(cls << 8) | subClass] = name;
                    }
                }
                else
                {
                    vendor = -1;
                    cls = -1;
                    subClass = -1;

                    if (line.StartsWith("C ") && TryParse(line.Substring(2), 2, out cls, out var name))
                    {
                        _classes[cls] = name;
                    }
                    else if (TryParse(line, 4, out vendor, out name))
                    {
                        _vendors[vendor] = name;
                    }
                }
            }
        }

        /// <summary>
        /// Splits "hh..  name" into the hex number of the given number of digits and the name.
        /// </summary>
        private static bool TryParse(string text, int digits, out int id, out string name)
        {
            name = null;
            if (text.Length <= digits || text[digits] != ' '
                || !int.TryParse(text.Substring(0, digits), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out id))
            {
                id = -1;
                return false;
            }

            name = text.Substring(digits).Trim();
            return true;
        }
    }
}
