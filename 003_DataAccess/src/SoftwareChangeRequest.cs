/*
 * Carries the data entered for a software change request so a form can bind to it: the submitter's
 * contact details, the request text, the kind of request and installation it concerns, the
 * environment, and the outcome once submission has been attempted. Every property keeps its value
 * in a private field and raises PropertyChanged by name through RaisePropertyChanged. Most setters
 * compare first and stay silent when the value is unchanged, while the three TypeIs flags notify
 * on every assignment, even a repeated one. Nothing here validates input or submits the request;
 * CRcreatedSuccess and FailureReason are only stored for whatever code does.
 */
namespace Lorvavex.Solveno.SIExplorer.Data
{
    using System.ComponentModel;
    public class SoftwareChangeRequest : INotifyPropertyChanged
    {
        /// <summary>
        /// Every field starts at its default: strings null, flags false, WorkingDirectory null.
        /// </summary>
        public SoftwareChangeRequest()
        {
        }

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Contact fields: C# compares strings by content, so assigning an equal string raises
        /// nothing, but null and empty count as different, so changing one to the other does
        /// notify.
        /// </summary>
        private string userName;
        /// <summary>
        /// Gets/Sets the current user name
        /// </summary>
        public string UserName
        {
            get { return this.userName; }
            set
            {
                if (this.userName != value)
                {
                    this.userName = value;
                    this.RaisePropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// Phone, company and fax are kept as free text with no format check, so any characters the
        /// form supplies are stored.
        /// </summary>
        private string userPhone;
        /// <summary>
        /// Gets/Sets the current user phone
        /// </summary>
        public string UserPhone
        {
            get { return this.userPhone; }
            set
            {
                if (this.userPhone != value)
                {
                    this.userPhone = value;
                    this.RaisePropertyChanged("UserPhone");
                }
            }
        }

        private string userCompany;
        /// <summary>
        /// Gets/Sets the current user company
        /// </summary>
        public string UserCompany
        {
            get { return this.userCompany; }
            set
            {
                if (this.userCompany != value)
                {
                    this.userCompany = value;
                    this.RaisePropertyChanged("UserCompany");
                }
            }
        }

        private string userFax;
        /// <summary>
        /// Gets/Sets the current user fax
        /// </summary>
        public string UserFax
        {
            get { return this.userFax; }
            set
            {
                if (this.userFax != value)
                {
                    this.userFax = value;

                    this.RaisePropertyChanged("UserFax");
                }
            }
        }

        /// <summary>
        /// Address1 and Address2 are independent lines; leaving Address2 empty is stored as given
        /// and does not affect Address1.
        /// </summary>
        private string address1;
        /// <summary>
        /// Gets/Sets the current 1st address 
        /// </summary>
        public string Address1
        {
            get { return this.address1; }
            set
            {
                if (this.address1 != value)
                {
                    this.address1 = value;
                    this.RaisePropertyChanged("Address1");
                }
            }
        }

        private string address2;
        /// <summary>
        /// Gets/Sets the current 2nd address
        /// </summary>
        public string Address2
        {
            get { return this.address2; }
            set
            {
                if (this.address2 != value)
                {
                    this.address2 = value;
                    this.RaisePropertyChanged("Address2");
                }
            }
        }

        /// <summary>
        /// City and ZipCode are separate strings with no cross-check between them or against the
        /// selected country or state.
        /// </summary>
        private string city;
        /// <summary>
        /// Gets/Sets the current city
        /// </summary>
        public string City
        {
            get { return this.city; }
            set
            {
                if (this.city != value)
                {
                    this.city = value;
                    this.RaisePropertyChanged("City");
                }
            }
        }

        private string zipCode;
        /// <summary>
        /// Gets/Sets the current zip
        /// </summary>
        public string ZipCode
        {
            get { return this.zipCode; }
            set
            {
                if (this.zipCode != value)
                {
                    this.zipCode = value;
                    this.RaisePropertyChanged("ZipCode");
                }
            }
        }

        /// <summary>
        /// Description, Recommendation, StepsToReproduce and Title hold the free text of the
        /// request and follow the same change-only notification.
        /// </summary>
        private string description;
        /// <summary>
        /// Gets/Sets the description 
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    this.RaisePropertyChanged("Description");
                }
            }
        }

        private string recommendation;
        /// <summary>
        /// Gets/Sets the recommendation
        /// </summary>
        public string Recommendation
        {
            get { return this.recommendation; }
            set
            {
                if (this.recommendation != value)
                {
                    this.recommendation = value;
                    this.RaisePropertyChanged("Recommendation");
                }
            }
        }

        private string stepsToReproduce;
        /// <summary>
        /// Gets/Sets the step to reproduce
        /// </summary>
        public string StepsToReproduce
        {
            get { return this.stepsToReproduce; }
            set
            {
                if (this.stepsToReproduce != value)
                {
                    this.stepsToReproduce = value;
                    this.RaisePropertyChanged("StepsToReproduce");
                }
            }
        }


        private string title;
        /// <summary>
        /// Gets/Sets description title
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Selections are stored as plain strings, not as indexes or objects, so whatever text the
        /// list supplies is kept as it is.
        /// </summary>
        private string selectedCountry;
        public string SelectedCountry
        {
            get { return this.selectedCountry; }
            set
            {
                if (this.selectedCountry != value)
                {
                    this.selectedCountry = value;
                    this.RaisePropertyChanged("SelectedCountry");
                }
            }
        }

        private string selectedAgency;
        public string SelectedAgency
        {
            get { return this.selectedAgency; }
            set
            {
                if (this.selectedAgency != value)
                {
                    this.selectedAgency = value;
                    this.RaisePropertyChanged("SelectedAgency");
                }
            }
        }

        private string selectedState;
        public string SelectedState
        {
            get { return this.selectedState; }
            set
            {
                if (this.selectedState != value)
                {
                    this.selectedState = value;
                    this.RaisePropertyChanged("SelectedState");
                }
            }
        }

        /// <summary>
        /// No equality check here: assigning the same value again still raises TypeIsEnhancement,
        /// so bound views refresh on every assignment.
        /// </summary>
        private bool typeIsEnhancement;
        public bool TypeIsEnhancement
        {
            get { return this.typeIsEnhancement; }
            set
            {
                typeIsEnhancement = value;
                this.RaisePropertyChanged("TypeIsEnhancement");
            }
        }

        /// <summary>
        /// TypeIsThisComputer and TypeIsAnotherComputer are separate flags, and neither setter
        /// touches the other, so both can be true or false at the same time.
        /// </summary>
        private bool typeIsThisComputer;
        public bool TypeIsThisComputer
        {
            get { return this.typeIsThisComputer; }
            set
            {
                typeIsThisComputer = value;
                this.RaisePropertyChanged("TypeIsThisComputer");
            }
        }

        private bool typeIsAnotherComputer;
        public bool TypeIsAnotherComputer
        {
            get { return this.typeIsAnotherComputer; }
            set
            {
                typeIsAnotherComputer = value;
                this.RaisePropertyChanged("TypeIsAnotherComputer");
            }
        }

        /// <summary>
        /// Environment details are stored as entered text; nothing here reads the running system.
        /// </summary>
        private string operatingSystem;
        public string OperatingSystem
        {
            get { return this.operatingSystem; }
            set
            {
                if (this.operatingSystem != value)
                {
                    this.operatingSystem = value;
                    this.RaisePropertyChanged("OperatingSystem");
                }
            }
        }

        private string siVersion;
        public string SIVersion
        {
            get { return this.siVersion; }
            set
            {
                if (this.siVersion != value)
                {
                    this.siVersion = value;
                    this.RaisePropertyChanged("SIVersion");
                }
            }
        }

        /// <summary>
        /// Kept unvalidated, so an empty or malformed address is stored like any other string.
        /// </summary>
        private string email;
        public string Email
        {
            get { return this.email; }
            set
            {
                if (this.email != value)
                {
                    this.email = value;
                    this.RaisePropertyChanged("Email");
                }
            }
        }

        private string selectedInstallation;
        /// <summary>
        /// Gets/Sets the selected installation
        /// </summary>
        public string SelectedInstallation
        {
            get { return this.selectedInstallation; }
            set
            {
                if (this.selectedInstallation != value)
                {
                    this.selectedInstallation = value;
                    this.RaisePropertyChanged("SelectedInstallation");
                }
            }
        }

        /// <summary>
        /// The entry date is a string, so its format is whatever the caller supplies; no parsing
        /// happens.
        /// </summary>
        private string dateEntered;
        /// <summary>
        /// Gets/Sets the date submitter entered the change request
        /// </summary>
        public string DateEntered
        {
            get { return this.dateEntered; }
            set
            {
                if (this.dateEntered != value)
                {
                    this.dateEntered = value;
                    this.RaisePropertyChanged("DateEntered");
                }
            }
        }

        /// <summary>
        /// Compared with the != operator of the WorkingDirectory type, and notification fires
        /// whenever that comparison reports a difference.
        /// </summary>
        private WorkingDirectory workingDirectory;
        /// <summary>
        /// Gets/Sets the currently active working directory
        /// </summary>
        public WorkingDirectory WorkingDirectory
        {
            get { return this.workingDirectory; }
            set
            {
                if (this.workingDirectory != value)
                {
                    this.workingDirectory = value;
                    this.RaisePropertyChanged("WorkingDirectory");
                }
            }
        }

        /// <summary>
        /// Outcome fields, set after an attempt to create the request; FailureReason holds only
        /// reasons beyond a general failure, so a false CRcreatedSuccess with an empty
        /// FailureReason means the general case.
        /// </summary>
        private bool crCreatedSuccess;
        /// <summary>
        /// Gets a value indicating whether the CR was created successfully
        /// </summary>
        public bool CRcreatedSuccess
        {
            get { return this.crCreatedSuccess; }
            set
            {
                if (this.crCreatedSuccess != value)
                {
                    this.crCreatedSuccess = value;
                    this.RaisePropertyChanged("CRcreatedSuccess");
                }
            }
        }

        private string failureReason;
        /// <summary>
        /// Gets a value indicating reason for failure (other than a general one)
        /// </summary>
        public string FailureReason
        {
            get { return this.failureReason; }
            set
            {
                if (this.failureReason != value)
                {
                    this.failureReason = value;
                    this.RaisePropertyChanged("FailureReason");
                }
            }
        }

        /// <summary>
        /// Returns the type name SoftwareChangeRequest, not any field content.
        /// </summary>
        public override string ToString()
        {
            return this.GetType().Name;
        }

        /// <summary>
        /// Raise the event to notify the change of a property in this object
        /// </summary>
        /// <param name="propertyName">Property that has changed</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied into a local first, so a subscriber detaching between the null
            // check and the call cannot cause a NullReferenceException; the method is virtual, so
            // a derived class can extend or replace the notification.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
