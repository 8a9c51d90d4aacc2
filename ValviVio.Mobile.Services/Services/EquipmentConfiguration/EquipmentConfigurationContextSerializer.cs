/*
 * Converts an equipment configuration context to and from indented JSON that carries
 * simple-assembly type names for objects. Serialize first rebuilds the context's Values dictionary
 * from parameters marked Save, walking each main title, then its secondary titles, then the
 * product's init values. For the NFC application key it also attaches the injected NFC service's
 * snapshot. Deserialize reverses this with a product converter and, for the NFC key, hands the NFC
 * part back to that service.
 */
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Serialization;
using ValviVio.Mobile.Services.Models.JsonConverter;
using ValviVio.Mobile.Services.Services.Ble;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms.Internals;
using static Newtonsoft.Json.JsonConvert;

namespace ValviVio.Mobile.Services.Services.EquipmentConfiguration
{
	public class EquipmentConfigurationContextSerializer : IEquipmentConfigurationContextSerializer
	{
		private readonly INfcCommunicationService _nfcSerialization;

		public EquipmentConfigurationContextSerializer(INfcCommunicationService nfcSerialization)
		{
			_nfcSerialization = nfcSerialization;
		}

		public ContextSerialization Deserialize(string serializedContext)
		{
			var productConverter = new ProductJsonConverter();

			var settings = new JsonSerializerSettings();
			settings.Converters.Add(productConverter);
			settings.TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple;
			// Object type names let polymorphic members come back as their concrete types;
			// Serialize uses the same handling so its output can be read here.
			settings.TypeNameHandling = TypeNameHandling.Objects;

			var formattedContext = DeserializeObject<ContextSerialization>(serializedContext, settings);


			// Only the NFC application key pushes state into the NFC service; other keys just
			// return the parsed context.
			if (formattedContext.ApplicationKey == ApplicationKey.Nfc)
			{
				_nfcSerialization.SetContextFromSerialization(formattedContext.NfcContext);
			}

			return formattedContext;
		}

		public string Serialize(ContextSerialization context, ProductSettingsContext productDisplay)
		{
			StoreValuesInSerializableContext(context, productDisplay);

			var settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple };
			return SerializeObject(context, Formatting.Indented, settings);
		}

		public string GetAsString(FileInfo fi)
		{
			var context = new StringBuilder();

			using (var sr = fi.OpenText())
			{
				var s = string.Empty;
				// Lines are joined with no separator, so line breaks are dropped from the returned
				// text.
				while ((s = sr.ReadLine()) != null)
				{
					context.Append(s);
				}
			}

			return context.ToString();
		}

		private void StoreValuesInSerializableContext(ContextSerialization context, ProductSettingsContext productDisplay)
		{
			var display = productDisplay.ApplicativeConfigurationProduct.Display;

			// A fresh dictionary replaces any earlier Values, so repeated Serialize calls do not
			// accumulate entries.
			context.Values = new Dictionary<string, string>();

			foreach (var mainTitle in display.MainTitles)
			{
				MainTitleLoading(context, mainTitle);
			}

			var parameters = productDisplay.ApplicativeConfigurationProduct.ParametersInitValues?.Keys;
			var toSave = productDisplay.ApplicativeConfigurationProduct.AllParameters.Where(d => d.Save).ToList();

			if (parameters != null)
			{
				// Init values only fill gaps: a key already taken from the display tree is kept,
				// and a key is added only when some parameter with that name is marked Save. E.g.
				// init {A:1, B:2}, tree saved A=5, Save on A and B gives A=5, B=2.
				parameters.ForEach(@_ =>
				{
					if (!context.Values.ContainsKey(@_)
						&& productDisplay.ApplicativeConfigurationProduct.ParametersInitValues.TryGetValue(@_, out string value)
						&& toSave.Exists(ns => ns.Name.Equals(@_)))
					{
						context.Values.Add(@_, value);
					}
				});
			}

			//nfc context
			if (context.ApplicationKey == ApplicationKey.Nfc)
			{
				context.NfcContext = _nfcSerialization.GetSerialization();
			}
		}

		private void MainTitleLoading(ContextSerialization context, MainTitle mainTitle)
		{
			ParametersLoading(context, mainTitle.Parameters);

			foreach (var secondaryTitles in mainTitle.SecondaryTitles)
			{
				SecondaryTitleLoading(context, secondaryTitles);
			}
		}

		private void SecondaryTitleLoading(ContextSerialization context, SecondaryTitle secondaryTitle)
		{
			ParametersLoading(context, secondaryTitle.Parameters);
		}

		private void ParametersLoading(ContextSerialization context, List<Parameter> parameters)
		{
			foreach (var parameter in parameters)
			{
				//check if this parameter is serializable
				//if so add it to the serialization context
				if (parameter.Save)
				{
					// Add throws on a duplicate key, so two saved parameters with the same name
					// anywhere in the tree make Serialize fail.
					context.Values.Add(parameter.Name, parameter.Value);
				}
			}
		}
	}
}
