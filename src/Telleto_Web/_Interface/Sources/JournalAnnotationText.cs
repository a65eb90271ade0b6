using System.Text;

/// <summary>
/// Mise en forme du texte d'une annotation avant de l'enregistrer sur la rune
/// </summary>
public static class JournalAnnotationText
{
	/// <summary>
	/// Compose les accents restés séparés (touches mortes), retire les caractères de contrôle et réduit les espaces répétés
	/// </summary>
	public static string FormatAnnotationText(string rawAnnotation)
	{
		StringBuilder builder = new StringBuilder(rawAnnotation.Length);
		foreach (char c in rawAnnotation.Normalize(NormalizationForm.FormC))
		{
			if (c == ' ' && builder.Length > 0 && builder[builder.Length - 1] == ' ')
			{
				continue;
			}
			if (c == '\n' || !char.IsControl(c))
			{
				builder.Append(c);
			}
		}
		return builder.ToString();
	}
}
