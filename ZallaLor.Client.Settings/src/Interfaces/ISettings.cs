namespace ZallaLor.Client.Settings.Interfaces;

/// <summary>
/// Marks the settings contracts (output, input, info, sessions, profiles, expressions, templates) that the
/// client loads and saves through IPersistence.
/// </summary>
public interface ISettings
{
}
