// Imported by some messages; nothing in it is used.
namespace XDR.Communication
{
}
