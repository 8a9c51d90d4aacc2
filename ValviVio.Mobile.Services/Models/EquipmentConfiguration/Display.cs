using System.Collections.Generic;
using System.Xml.Serialization;
using NS.Common.Xamarin.Forms.Model;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    /// <summary>
    /// Root of the displayed configuration tree, read from the display element.
    /// </summary>
    public class Display : ModelBase
    {
        public Display()
        {
            MainTitles = new List<MainTitle>();
        }

        /// <summary>
        /// Set traductions values for all items in display in parameter
        /// </summary>
        /// <param name="languageItems"></param>
        internal void SetTraduction(List<LanguageItem> languageItems)
        {
            //Recursive setters for children objects
            MainTitles.ForEach(
                mainTitle =>
            {
                mainTitle.SetTraduction(languageItems);

                //for title2s
                mainTitle.SecondaryTitles.ForEach(st =>
                {
                    st.SetTraduction(languageItems);

                    //for params
                    st.Parameters.ForEach(p => p.SetTraduction(languageItems));
                    //for Commands
                    st.Commands.ForEach(p => p.SetTraduction(languageItems));
                });

                //for params
                mainTitle.Parameters.ForEach(p => p.SetTraduction(languageItems));

                //for Commands
                mainTitle.Commands.ForEach(p => p.SetTraduction(languageItems));
            });
        }


        [XmlElement("title1")]
        public List<MainTitle> MainTitles { get; set; }
    }
}
