namespace QuariRo.WebApi.Providers
{
    // Named by a using in SecurityObjectDao; nothing in the code needs a type from it.
}
