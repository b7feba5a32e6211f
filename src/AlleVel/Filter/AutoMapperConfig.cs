/*
 * Builds an AutoMapper configuration that holds only the mappings declared in CustomProfile.
 */
namespace AlleVel.Filter
{
    public class AutoMapperConfig
    {
        public static AutoMapper.MapperConfiguration RegisterMappings()
        {
            return new AutoMapper.MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new CustomProfile());//自定义实体映射
            });
        }
    }
}
