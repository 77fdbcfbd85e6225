/// <summary>
/// Derives from PlayerCharacter and adds no members, so it behaves exactly like its base class.
/// </summary>
public class BaraduCharacter : PlayerCharacter
{
}
