/*
 * Provides the common base for transactions: an id, a price, a creation time and PropertyChanged
 * support. The price and the creation time each have a formatted text form that is cached and
 * cleared when the raw value is set. Derived classes fill the protected frankings collection, and
 * the Price getter sums it when no price has been stored.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using EPortoCoreLib.Classes;

namespace EPortoCoreLib.Data
{
    public abstract class TransactionBase : INotifyPropertyChanged
    {
        #region Properties

        int id;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        int price;
        public int Price
        {
            get
            {
                // When the stored price is 0, the franking prices are added into the field, and
                // that sum is then cached. Frankings of 85 and 155 give 240. Assigning a price
                // through the setter overrides the sum.
                if (price == 0 && frankings != null && frankings.Count > 0)
                {
                    frankings.ForEach(x => price += x.Price);
                }
                return price;
            }
            set
            {
                price = value;
                formattedPrice = string.Empty;
                OnPropertyChanged(new PropertyChangedEventArgs("Price"));
                OnPropertyChanged(new PropertyChangedEventArgs("FormattedPrice"));
            }
        }

        string formattedPrice;
        public string FormattedPrice
        {
            get
            {
                if (String.IsNullOrEmpty(formattedPrice))
                {
                    // Divides by 100 and shows two decimals with the current culture's separator
                    // plus "€", so 240 shows as 2.40 or 2,40 €. The text is cached until Price is
                    // set. A sum computed lazily in the Price getter does not clear an earlier
                    // cached text.
                    formattedPrice = $"{Price / (decimal)100:0.00} €";
                }
                return formattedPrice;
            }
        }

        DateTime createAt;
        public DateTime CreateAt
        {
            get { return createAt; }
            set
            {
                createAt = value;
                formattedCreateAt = string.Empty;
                OnPropertyChanged(new PropertyChangedEventArgs("CreateAt"));
                OnPropertyChanged(new PropertyChangedEventArgs("FormattedCreatedAt"));
            }
        }

        string formattedCreateAt;
		public string FormattedCreatedAt
		{
			get
			{
				if(string.IsNullOrEmpty(formattedCreateAt))
				{
					// The "\n" puts the time on a second line, for example "01.02.2024" on one
					// line and " 13:05:00" below it.
					formattedCreateAt = CreateAt.ToString("dd.MM.yyyy\n HH:mm:ss");
				}
				return formattedCreateAt;
			}
		}

        protected ObservableCollection<Franking> frankings;

        #endregion

        #region Constructor

        public TransactionBase()
        {
            // Writes the field directly so that construction raises no notification and leaves the
            // formatted cache empty.
            createAt = DateTime.Now;
        }

        #endregion
     
        #region event handling

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #endregion
    }
}
