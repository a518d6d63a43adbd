/*
 * Display strings with prefixes turned on, starting from the given prefix order.
 */
namespace GraphAxes
{
    class DisplayString_SI : DisplayString_General
    {
        public DisplayString_SI(int currentPrefixOrder)
        {
            m_inputPrefixOrder = currentPrefixOrder;
            m_prefixOrder = currentPrefixOrder;
            m_usePrefix = true;
        }
    }
}
