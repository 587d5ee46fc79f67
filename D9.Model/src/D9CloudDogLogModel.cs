/*
 * Serializable record that pairs a DogNumber with a CloudDogNumber for an AId and keeps the
 * expiring date as a string.
 */
using System;
using D9.Interface.Model;

namespace D9.Model
{
    [Serializable]
    public class D9CloudDogLogModel : IModel
    {
        public int Id { get; set; }
        public int AId { get; set; }
        public string DogNumber { get; set; }
        public string CloudDogNumber { get; set; }
        public string ExpiringDate { get; set; }
    }
}
