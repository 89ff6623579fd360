using Gecko;
using Gecko.DOM;

namespace quavitra
{
}
