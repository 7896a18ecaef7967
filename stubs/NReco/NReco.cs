// Replacement for NReco.PdfGenerator: the program imports its namespaces and calls nothing in them.
namespace NReco
{
}

namespace NReco.PdfGenerator
{
}
