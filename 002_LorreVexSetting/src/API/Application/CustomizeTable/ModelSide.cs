/*
 * Two-valued marker for the first or second model.
 */
using LorreVex.Setting.API.DTO;

namespace LorreVex.Setting.API.Application.CustomizeTable
{
    public enum ModelSide
    {
        First,
        Second
    }
}
