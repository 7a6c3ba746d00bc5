/*
 * How the target tree shows the classes: under a node per management pack, or as one flat list.
 */
namespace ConnectorConfiguration
{
    internal enum TypesTreeFormat
    {
        GroupByManagementPack,
        Flat
    }
}
