namespace Basics
{
}
