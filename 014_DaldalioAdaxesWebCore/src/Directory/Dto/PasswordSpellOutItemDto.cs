/*
 * Pairs one character of a spelled-out password with a word.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class PasswordSpellOutItemDto
    {
        public char Letter { get; set; }

        public string Word { get; set; }
    }
}
