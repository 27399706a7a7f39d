// Stand-in for the USingleton, RDG and Net.Json libraries: src/ only names their namespaces in using lines.
namespace USingleton { internal class Placeholder { } }
namespace RDG { internal class Placeholder { } }
namespace Net.Json { internal class Placeholder { } }
