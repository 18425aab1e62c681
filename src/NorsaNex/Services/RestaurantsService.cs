/*
 * Implements IRestaurantsService with one method that throws NotSupportedException whenever it is
 * called.
 */
using Models.Restoraunts;
using NorsaNex.Services.IService;

namespace NorsaNex.Services;

public class RestaurantsService : IRestaurantsService
{
    public Task<ResponseRestaurantsList> GetRestaurantsList()
    {
        throw new NotSupportedException();
    }
}
