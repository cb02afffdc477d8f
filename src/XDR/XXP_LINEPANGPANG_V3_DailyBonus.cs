using XDR;
using XDR.Translator;

namespace XDR {}
