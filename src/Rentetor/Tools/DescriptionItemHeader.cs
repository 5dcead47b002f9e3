namespace Rentetor.Tools
{
}
