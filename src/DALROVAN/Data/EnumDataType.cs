/*
 * Two data formats, NORMAL_TYPE (0) and JSON_TYPE (1), numbered by position.
 */
namespace DALROVAN.Data
{
    public enum EnumDataType
    {
        NORMAL_TYPE,
        JSON_TYPE
    }

}
