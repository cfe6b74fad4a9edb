// The script resource of the client strings (CommonScripts.StringsJSResourceName): the script
// resource handler adds the texts of ClientStrings.resx to it as Daldalio.Adaxes.Strings.
