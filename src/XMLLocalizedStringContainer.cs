using System.Xml.Serialization;
using UnityEngine;

// The shape of Resources/localized_texts/text.xml. LocalizationManager only builds a serializer for it
// and reads the file through XmlDocument.
[XmlRoot("stringresources")]
public class XMLLocalizedStringContainer
{
}
