/*
 * Parameterless delegate returning true when the operation counts as aborted.
 */
using Daldalio.Adaxes.Adsi.Scripting;

namespace Daldalio.Adaxes.PasswordSelfService;

internal delegate bool IsAbortedCallback();
