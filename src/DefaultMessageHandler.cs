using Newtonsoft.Json;

namespace com.peldavik.fp.Contract
{
}
