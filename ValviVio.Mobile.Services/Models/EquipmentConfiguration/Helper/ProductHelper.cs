/*
 * Prepares a product's display tree and keeps it in step with configuration data. Products are
 * cloned through a JSON round trip, and SetData translates the display and tools and then fills
 * each displayed parameter from the data for its product type: the Nitoo configuration list, the
 * CP configuration list or the NFC EEPROM clusters. Further extension methods then apply initial
 * values, strip expert items or parameters without values, and flatten commands and parameters
 * into AllParameters. CheckDoubleParameters groups over AllParameters, so it sees the tree as of
 * the last SetAllParameters call. Every step edits the shared Display.MainTitles tree in place.
 */
using System.Collections.Generic;
using System.Linq;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;
using Newtonsoft.Json;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper
{
    public static class ProductHelper
    {
        /// <summary>
        /// Each type is checked with its own if. Any other type, or a null product, returns null.
        /// Casting first matters because Clone&lt;T&gt; deserializes into T, so cloning through the
        /// Product type would build a Product and drop the subtype's own members such as
        /// Configuration or Eeprom.
        /// </summary>
        public static Product CloneAccordingToTheType(Product product)
        {
            Product clonedProduct = null;
            if (product is NitooProduct)
            {

                var type = (NitooProduct)product;
                clonedProduct = Clone(type);
            }
            if (product is NfcProduct)
            {
                var type = (NfcProduct)product;
                clonedProduct = Clone(type);
            }
            if (product is CPProduct)
            {
                var type = (CPProduct)product;
                clonedProduct = Clone(type);
            }
            return clonedProduct;
        }
        /// <summary>
        /// Makes a deep copy by serializing to JSON and reading the text back as T. Only members
        /// that Json.NET serializes survive the copy, and a null source gives default(T).
        /// </summary>
        public static T Clone<T>(T source)
        {
            if (source == null)
            {
                return default(T);
            }
            // Replace makes deserialization swap out any collection that a constructor already
            // filled, rather than appending to it. Without it, default items would appear twice in
            // the clone.
            var serializerSettings = new JsonSerializerSettings
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            };
            string serializedObject = JsonConvert.SerializeObject(source);
            var objectClone = JsonConvert.DeserializeObject<T>(serializedObject, serializerSettings);
            return objectClone;
        }
        /// <summary>
        /// Translation runs for every product first. The type-specific fill follows, chosen by
        /// independent checks on NitooProduct, NfcProduct and CPProduct.
        /// </summary>
        public static void SetData(this Product product)
        {
            product.SetTranslator();
            if (product is NfcProduct)
            {
                (product as NfcProduct).SetCluster();
            }
            if (product is NitooProduct)
            {
                (product as NitooProduct).SetConfiguration();
            }
            if (product is CPProduct)
            {
                (product as CPProduct).SetCPConfiguration();
            }
        }

        /// <summary>
        /// The dictionary is kept on the product as ParametersInitValues. Values are then written
        /// into the parameters and commands of every main and secondary title whose name is a key.
        /// Unmatched items keep their current value, and identifications and tools are not touched.
        /// </summary>
        public static void SetDataFromValues(this Product product, Dictionary<string, string> values)
        {
            product.ParametersInitValues = values;
            foreach (var mt in product.Display.MainTitles)
            {
                mt.SetDataFromValues(values);
            }
        }

        /// <summary>
        /// Deletes, by exact == name match, the parameters named key from main and secondary
        /// titles. Commands, identifications and tools keep any item with that name.
        /// </summary>
        public static void RemoveParameterFromName(this Product product, string key)
        {
            foreach (var mt in product.Display.MainTitles)
            {
                mt.RemoveDataFromKey(key);
            }
        }

        /// <summary>
        /// Non-experts lose every item flagged Expert. Expert main titles are removed first, so the
        /// nested passes only visit the titles that are kept. Tools may be null, but Display and
        /// its lists may not.
        /// </summary>
        public static void DisplayExpert(this Product product, bool isExpert)
        {
            if (isExpert is true) return;
            product.Tools?.RemoveAll(d => d.Expert);
            product.Display.MainTitles.RemoveAll(d => d.Expert);
            foreach (var st in product.Display.MainTitles)
            {
                st.SecondaryTitles.RemoveAll(d => d.Expert);
                st.Parameters.RemoveAll(d => d.Expert);
                st.Commands.RemoveAll(d => d.Expert);
                foreach (var sta in st.SecondaryTitles)
                {
                    sta.Parameters.RemoveAll(d => d.Expert);
                    sta.Commands.RemoveAll(d => d.Expert);
                }
            }
        }
        /// <summary>
        /// Keeps only parameters whose name is a key of values, then prunes empty titles. Only
        /// Parameters decide emptiness, so a secondary title with commands but no parameters is
        /// still removed. Example: with keys {"A"}, a main title holding A and B plus a secondary
        /// title holding only C keeps A, loses B, and loses the secondary title.
        /// </summary>
        public static void RemoveInDisplay(this Product product, Dictionary<string, string> values)
        {
            List<MainTitle> removedMT = new List<MainTitle>();
            product.Display.MainTitles.ForEach(mt =>
            {
                // Matching is exact and case-sensitive through string.Equals. The values
                // themselves are never read here.
                mt.Parameters.RemoveAll(mtp => !values.Keys.ToList().Exists(d => mtp.Name.Equals(d)));
                List<SecondaryTitle> removedST = new List<SecondaryTitle>();
                mt.SecondaryTitles.ForEach(st =>
                {
                    st.Parameters.RemoveAll(mtp => !values.Keys.ToList().Exists(d => mtp.Name.Equals(d)));
                    if (st.Parameters.Count == 0)
                    {
                        // Titles to drop are collected and removed after the ForEach, because
                        // changing a List during its own ForEach throws InvalidOperationException.
                        removedST.Add(st);
                    }
                });
                removedST.ForEach(d => mt.SecondaryTitles.Remove(d));
                if (mt.Parameters.Count == 0 && mt.SecondaryTitles.Count == 0)
                {
                    removedMT.Add(mt);
                }
            });
            removedMT.ForEach(d => product.Display.MainTitles.Remove(d));


        }
        /// <summary>
        /// The list holds the same objects as the tree, so later edits to its items show in the
        /// display. Each main title contributes its commands, then its parameters, then the
        /// commands and parameters of each secondary title. Identifications and tools are left out.
        /// Each call replaces the previous list.
        /// </summary>
        public static void SetAllParameters(this Product product)
        {
            var parameters = new List<Parameter>();
            foreach (var mt in product.Display.MainTitles)
            {
                parameters.AddRange(mt.Commands);
                parameters.AddRange(mt.Parameters);
                foreach (var st in mt.SecondaryTitles)
                {
                    parameters.AddRange(st.Commands);
                    parameters.AddRange(st.Parameters);
                }
            }
            product.AllParameters = parameters;
        }
        /// <summary>
        /// For each name that occurs more than once, finds the first title holding two or more of
        /// its copies, drops the first one and gives the survivor the combined Parent and
        /// IfParentValue joined with "&amp;". Example: parents "A" and "B" with values "1" and "2"
        /// become "A&amp;B" and "1&amp;2".
        /// </summary>
        public static void CheckDoubleParameters(this Product product)
        {
            // Names are counted across AllParameters, commands included. A name used once as a
            // command and once as a parameter is therefore listed, but no title holds two copies
            // of it in Parameters, so nothing changes for it. AllParameters is not rebuilt
            // afterwards and still lists any copy removed below.
            var listOfParameterMoreThanOne = product.AllParameters.GroupBy(d => d.Name).Where(d => d.Count() > 1).Select(d => d.Key).ToList();
            listOfParameterMoreThanOne.ForEach(_ =>
            {
                // Once a title with two or more copies is found, parentName is set and all later
                // titles are skipped, so parameters keeps that match. If no title qualifies,
                // parameters holds the last FindAll result, which has at most one item.
                var parentName = string.Empty;
                var parameters = new List<Parameter>();
                product.Display.MainTitles.ForEach(mt =>
                {
                    if (string.IsNullOrEmpty(parentName))
                    {
                        // FindAll only looks within one title, so copies spread across different
                        // titles are not merged; only a title holding two or more is taken.
                        parameters = mt.Parameters.FindAll(p => p.Name.Equals(_));
                        if (parameters.Count > 1)
                        {
                            parentName = mt.Name;
                        }
                    }

                    mt.SecondaryTitles.ForEach(st =>
                    {
                        if (string.IsNullOrEmpty(parentName))
                        {
                            parameters = st.Parameters.FindAll(p => p.Name.Equals(_));
                            if (parameters.Count > 1)
                            {
                                parentName = st.Name;
                            }
                        }
                    });
                });
                // Values are joined in the order FindAll returned them. string.Join writes null as
                // empty, so parents null and "B" become "&B". With three copies P1, P2 and P3 with
                // parents A, B and C, P1 is removed, P2 (the first Find hit) gets "A&B&C", and P3
                // keeps "C".
                if (parameters.Count > 1)
                {
                    var newIfParentValueList = new List<string>();
                    var newParentList = new List<string>();
                    parameters.ForEach(p =>
                    {
                        newIfParentValueList.Add(p.IfParentValue);
                        newParentList.Add(p.Parent);
                    });
                    var newIfParentValue = string.Join("&", newIfParentValueList);
                    var newParent = string.Join("&", newParentList);
                    product.Display.MainTitles.ForEach(mt =>
                    {
                        // The title is found again by name, so every main or secondary title
                        // carrying parentName goes through this block. Remove works by reference,
                        // on the first copy found.
                        if (mt.Name.Equals(parentName))
                        {
                            // Removes the first copy; the title holds at least one more.
                            mt.Parameters.Remove(parameters.First());
                            mt.Parameters.Find(p => p.Name.Equals(_)).Parent = newParent;
                            mt.Parameters.Find(p => p.Name.Equals(_)).IfParentValue = newIfParentValue;
                        }
                        mt.SecondaryTitles.ForEach(st =>
                        {
                            if (st.Name.Equals(parentName))
                            {
                                st.Parameters.Remove(parameters.First());
                                st.Parameters.Find(p => p.Name.Equals(_)).Parent = newParent;
                                st.Parameters.Find(p => p.Name.Equals(_)).IfParentValue = newIfParentValue;
                            }
                        });
                    });
                }
            });
        }
        /// <summary>
        /// Applies the values to the parameters and commands of this title and of each secondary
        /// title, through the List&lt;Parameter&gt; overload below.
        /// </summary>
        private static void SetDataFromValues(this MainTitle maintitle, Dictionary<string, string> values)
        {
            maintitle.Parameters.SetDataFromValues(values);
            maintitle.Commands.SetDataFromValues(values);
            foreach (var st in maintitle.SecondaryTitles)
            {
                st.Parameters.SetDataFromValues(values);
                st.Commands.SetDataFromValues(values);
            }
        }
        private static void RemoveDataFromKey(this MainTitle mainTitle, string key)
        {
            mainTitle.Parameters.RemoveAll(d => d.Name == key);
            foreach (var st in mainTitle.SecondaryTitles)
            {
                st.Parameters.RemoveAll(d => d.Name == key);
            }
        }
        /// <summary>
        /// Only names found as keys, by the dictionary's own comparer, overwrite Value; the new
        /// value can be null.
        /// </summary>
        private static void SetDataFromValues(this List<Parameter> parameters, Dictionary<string, string> values)
        {
            foreach (var parameter in parameters)
            {
                if (values.TryGetValue(parameter.Name, out var newValue))
                {
                    parameter.Value = newValue;
                }
            }
        }

        /// <summary>
        /// Applies the product's LanguageItems to the display and to each tool. Tools may be null;
        /// Display may not.
        /// </summary>
        private static void SetTranslator(this Product product)
        {
            product.Display.SetTraduction(product.LanguageItems);
            if (product.Tools != null)
            {
                foreach (var tool in product.Tools)
                {
                    tool.SetTraduction(product.LanguageItems);
                }
            }
        }
        /// <summary>
        /// Parameters are filled from the Nitoo configuration list, while commands and tools go
        /// through CheckCmdFct. Configuration and its parameter list must be non-null, since Find
        /// is called on them directly.
        /// </summary>
        private static void SetConfiguration(this NitooProduct product)
        {
            product.Display.MainTitles.ForEach(mt =>
            {

                mt.Parameters.ForEach(p => SetParameterDataFromNitoo(p, product));
                mt.Commands.ForEach(p => CheckCmdFct(p, product));
                mt.SecondaryTitles.ForEach(st =>
                {
                    st.Parameters.ForEach(p => SetParameterDataFromNitoo(p, product));
                    st.Commands.ForEach(p => CheckCmdFct(p, product));
                });
            });
            product.Tools?.ForEach(p => CheckCmdFct(p, product));

        }

        private static void CheckCmdFct(Parameter p, NitooProduct product)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric text such as "3".
            // Types that fail to parse leave the item unchanged.
            if (System.Enum.TryParse(p.Type, out DataType t))
            {
                p.DataType = t;
                p.Settable = false;
                if (p.DataType.Equals(DataType.eeprom))
                {
                    SetParameterDataFromNitoo(p, product);
                }
            }
        }

        /// <summary>
        /// Unlike the Nitoo variant, commands are left untouched and tools only get DataType; their
        /// Settable is kept.
        /// </summary>
        private static void SetCPConfiguration(this CPProduct product)
        {
            product.Display.MainTitles.ForEach(mt =>
            {
                mt.Parameters.ForEach(p => SetParameterDataFromCP(p, product));
                mt.SecondaryTitles.ForEach(st =>
                {
                    st.Parameters.ForEach(p => SetParameterDataFromCP(p, product));
                });
            });
            product.Tools?.ForEach(p =>
            {
                if (System.Enum.TryParse(p.Type, out DataType t))
                {
                    p.DataType = t;
                }
            });
        }

        /// <summary>
        /// The first configuration entry with the same name wins. Value is cleared to an empty
        /// string, and DataType keeps its previous value when the entry's text does not parse. A
        /// parameter with no entry is hidden.
        /// </summary>
        private static void SetParameterDataFromCP(Parameter p, CPProduct product)
        {
            var cpParameter = product.Configuration.ConfigurationCPParameters.Find(x => x.Name.Equals(p.Name));
            if (cpParameter != null)
            {

                p.TableIndex = cpParameter.Table;
                p.ByteOffset = cpParameter.ByteOffset;
                p.WriteCode = cpParameter.WriteCode;
                p.BitOffset = cpParameter.BitOffset;
                p.BitWidth = cpParameter.BitWidth;
                p.Channel = cpParameter.Channel;

                p.Unit = cpParameter.Units;
                p.Value = string.Empty;
                p.Dataset = cpParameter.ValueSet;
                p.Min = cpParameter.Min;
                p.Max = cpParameter.Max;
                p.Factor = cpParameter.Factor;
                if (System.Enum.TryParse(cpParameter.DataType, out DataType dataType))
                {
                    p.DataType = dataType;
                }
                if (bool.TryParse(cpParameter.Settable, out bool settable))
                {
                    p.Settable = settable;
                }
                // Save and Display default to true and change only when the text parses as a bool.
                // bool.TryParse accepts "True" or " false " but not "1" or "yes", so those leave
                // the default in place.
                p.Save = true;
                if (bool.TryParse(cpParameter.Saved, out bool saved))
                {
                    p.Save = saved;
                }
                p.Display = true;
                if (bool.TryParse(cpParameter.Display, out bool display))
                {
                    p.Display = display;
                }
            }
            else
            {
                p.Display = false;
            }
        }

        /// <summary>
        /// Same mapping as the CP variant, but it copies Index, ReadCode and WriteCode instead of
        /// the addressing fields. A parameter without a matching entry is left as it was rather
        /// than hidden.
        /// </summary>
        private static void SetParameterDataFromNitoo(Parameter p, NitooProduct product)
        {
            var clusterParameter = product.Configuration.ConfigurationClusterParameters.Find(x => x.Name.Equals(p.Name));
            if (clusterParameter != null)
            {


                p.Index = clusterParameter.Index;
                p.Unit = clusterParameter.Units;
                p.Value = string.Empty;
                p.Dataset = clusterParameter.ValueSet;
                p.Min = clusterParameter.Min;
                p.Max = clusterParameter.Max;
                p.Factor = clusterParameter.Factor;
                p.ReadCode = clusterParameter.ReadCode;
                p.WriteCode = clusterParameter.WriteCode;

                if (System.Enum.TryParse(clusterParameter.DataType, out DataType dataType))
                {
                    p.DataType = dataType;
                }
                if (bool.TryParse(clusterParameter.Settable, out bool settable))
                {
                    p.Settable = settable;
                }
                p.Save = true;
                if (bool.TryParse(clusterParameter.Saved, out bool saved))
                {
                    p.Save = saved;
                }
                p.Display = true;
                if (bool.TryParse(clusterParameter.Display, out bool display))
                {
                    p.Display = display;
                }
            }


        }
        /// <summary>
        /// The cluster list is built once and shared across the whole tree. Commands only get a
        /// DataType and become read-only when their Type parses. Identifications always become
        /// read-only Identification items.
        /// </summary>
        private static void SetCluster(this NfcProduct product)
        {
            var productParameters = GetAllParametersFromProduct(product);

            product.Display.MainTitles.ForEach(mt =>
            {
                mt.Parameters.ForEach(p =>
                {
                    SetParameterDataFromNfc(p, product, productParameters);
                });
                mt.Commands.ForEach(p =>
                {
                    if (System.Enum.TryParse(p.Type, out DataType t))
                    {
                        p.DataType = t;
                        p.Settable = false;
                    }
                });
                mt.Identifications.ForEach(p =>
                {
                    // With no Eeprom, no identification cluster or no matching entry, parameter is
                    // null. Value is then overwritten with null.
                    var parameter = product.Eeprom?.Clusters.Identification?.IdentificationClusterParameters.Find(x => x.Name.Equals(p.Name));
                    p.DataType = DataType.Identification;
                    p.Value = parameter?.DefaultValue;
                    p.Settable = false;
                });

                mt.SecondaryTitles.ForEach(st =>
                {
                    st.Parameters.ForEach(p =>
                    {
                        SetParameterDataFromNfc(p, product, productParameters);
                    });
                    st.Commands.ForEach(p =>
                    {
                        if (System.Enum.TryParse(p.Type, out DataType t))
                        {
                            p.DataType = t;
                            p.Settable = false;
                        }
                    });
                    st.Identifications.ForEach(p =>
                    {
                        var parameter = product.Eeprom?.Clusters.Identification?.IdentificationClusterParameters.Find(x => x.Name.Equals(p.Name));
                        p.DataType = DataType.Identification;
                        p.Value = parameter?.DefaultValue;
                        p.Settable = false;
                    });
                });
            });
        }

        /// <summary>
        /// A displayed NFC parameter missing from the clusters has no memory to read or write, so it
        /// is hidden, as the CP variant does.
        /// </summary>
        private static void SetParameterDataFromNfc(Parameter p, NfcProduct product, List<ClusterParameter> clusterParameters)
        {
            // GetAllParametersFromProduct concatenates clusters in a fixed order, so a name
            // present in both Configuration and Private resolves to the Configuration entry.
            var clusterParameter = clusterParameters.Find(x => x.Name.Equals(p.Name));
            if (clusterParameter == null)
            {
                p.Display = false;
                return;
            }
            // Unlike the CP and Nitoo variants, Value takes the cluster's DefaultValue rather than
            // being cleared. Addressing is by bloc and byte address plus bit length and index.
            p.Unit = clusterParameter.Units;
            p.Value = clusterParameter.DefaultValue;
            p.Dataset = clusterParameter.ValueSet;
            p.Min = clusterParameter.Min;
            p.Max = clusterParameter.Max;
            p.StartBlocAddress = clusterParameter.StartBlocAddress;
            p.StartByteAddress = clusterParameter.StartByteAddress;
            p.BitLength = clusterParameter.Length;
            p.BitIndex = clusterParameter.BitIndex;
            if (System.Enum.TryParse(clusterParameter.DataType, out DataType dataType))
            {
                p.DataType = dataType;
            }
            if (bool.TryParse(clusterParameter.Settable, out bool settable))
            {
                p.Settable = settable;
            }
            p.Save = true;
            if (bool.TryParse(clusterParameter.Saved, out bool saved))
            {
                p.Save = saved;
            }
            p.Display = true;
            if (bool.TryParse(clusterParameter.Display, out bool display))
            {
                p.Display = display;
            }
        }

        /// <summary>
        /// Clusters are concatenated in the order Configuration, Diagnostic, Manufacturing,
        /// Commissioning, Request, Private, and any absent cluster is skipped.
        /// </summary>
        private static List<ClusterParameter> GetAllParametersFromProduct(NfcProduct product)
        {
            // With no Eeprom the list is empty, so SetParameterDataFromNfc hides every displayed
            // parameter.
            if (product.Eeprom == null) return new List<ClusterParameter>();
            var parameters = new List<ClusterParameter>();

            if (product.Eeprom?.Clusters.Configuration != null)
            {
                parameters.AddRange(product.Eeprom?.Clusters.Configuration?.ConfigurationClusterParameters);
            }
            if (product.Eeprom?.Clusters.Diagnostic != null)
            {
                parameters.AddRange(product.Eeprom?.Clusters.Diagnostic?.ConfigurationClusterParameters);
            }
            if (product.Eeprom?.Clusters.Manufacturing != null)
            {
                parameters.AddRange(product.Eeprom?.Clusters.Manufacturing?.ManufacturerClusterParameters);
            }
            if (product.Eeprom?.Clusters.Commissioning != null)
            {
                parameters.AddRange(product.Eeprom?.Clusters.Commissioning?.CommissioningClusterParameters);
            }
            if (product.Eeprom?.Clusters.Request != null)
            {
                parameters.AddRange(product.Eeprom?.Clusters.Request?.RequestClusterParameters);
            }
            if (product.Eeprom?.Clusters.Private != null)
            {
                parameters.AddRange(product.Eeprom?.Clusters.Private?.PrivateClusterParameters);
            }
            return parameters;
        }
    }
}
