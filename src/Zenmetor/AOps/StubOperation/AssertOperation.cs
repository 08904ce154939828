using System;
using System.Collections.Generic;
using Zenmetor.AOps;

namespace Zenmetor.AOps.StubOperation
{
    /// <summary>
    /// An operation that is already finished when a static factory returns it, succeeding or
    /// failing from a single check. Completion means _onFinish is null.
    /// </summary>
    public class AssertOperation : IOperation
    {
        protected bool _isFinished;
        protected Exception _exception;
        protected Action _onFinish = () => {}; 

        /// <summary>
        /// A handler added after completion runs at once instead of being stored, so a late
        /// subscriber still sees the result.
        /// </summary>
        public event Action finished
        {
            add
            {
                if (!isFinished)
                {
                    _onFinish += value;
                }
                else
                {
                    value();
                }
            }
            remove
            {
                _onFinish -= value;
            }
        }
        
        /// <summary>
        /// Конструктор защищен, чтобы нельзя было преждевременно создать инстанс без вызова метода Check.
        /// Это было бы эквивалентно ошибке без ошибки и выглядело бы очень по-дурацки.
        /// </summary>
        protected AssertOperation() { }

        /// <summary>
        /// Проверяет результат и, в случае провала, отдает операцию фикса.
        /// </summary>
        public static IOperation CheckAndFix(bool result, Func<IOperation> fixOperationFactory)
        {
            // The factory is invoked only on failure, and its operation is returned in place of
            // the assert. On success a finished, successful assert is returned.
            if (!result)
            {
                return fixOperationFactory();
            }

            return Check(true);
        }

        /// <summary>
        /// Проверяет равенство expected и current и, в случае провала, отдает операцию фикса.
        /// </summary>
        public static IOperation CheckEqualAndFix<T>(T expected, T current, Func<IOperation> fixOperationFactory)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, current))
            {
                return fixOperationFactory();
            }
            return Check(true);
        }

        /// <summary>
        /// Проверяет результат.
        /// </summary>
        public static IOperation Check(bool result, string reason = "")
        {
            var op = new AssertOperation();
            op.CheckImpl(result, reason);
            return op;
        }

        /// <summary>
        /// Проверяет равенство expected и current.
        /// </summary>
        public static IOperation CheckEqual<T>(T expected, T current)
        {
            var op = new AssertOperation();
            op.CheckEqualImpl(expected, current);
            return op;
        }

        /// <summary>
        /// Выполняет "отмену" операции. Т.е. прерывает ожидание.
        /// </summary>
        public void Cancel()
        {
            // Does nothing once finished. Instances from the static factories are already finished
            // when returned.
            if (!isFinished)
            {
                FinishWithException(new OperationCanceledException());
            }
        }

        /// <summary>
        /// Finish sets _onFinish to null, so null means finished. _isFinished is set as well but is
        /// not read here.
        /// </summary>
        public bool isFinished { get { return _onFinish == null; } }

        public Exception exception { get { return _exception; } }


        /// <summary>
        /// Задача наследника вызвать этот метод в момент, когда результат
        /// операции становится известен. 
        /// </summary>
        protected void CheckImpl(bool result, Exception ex)
        {
            if (!result)
            {
                FinishWithException(ex);
            }
            else
            {
                FinishWithException(null);
            }
        }

        /// <summary>
        /// Задача наследника вызвать этот метод в момент, когда результат
        /// операции становится известен.
        /// </summary>
        protected void CheckImpl(bool result, string reason = "")
        {
            // The exception is built on success too, but it is stored only when result is false.
            CheckImpl(result, new InvalidOperationException(reason));
        }        

        /// <summary>
        /// Задача наследника вызвать этот метод в момент, когда результат
        /// операции становится известен. 
        /// </summary>
        protected void CheckEqualImpl<T>(T expected, T current, Exception ex)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, current))
            {
                FinishWithException(ex);
            }
            else
            {
                FinishWithException(null);
            }
        }

        /// <summary>
        /// Задача наследника вызвать этот метод в момент, когда результат
        /// операции становится известен.
        /// </summary>
        protected void CheckEqualImpl<T>(T expected, T current)
        {
            // For example, expected 3 with current 4 gives "Expected value 3, but got 4".
            CheckEqualImpl(expected, current, new InvalidOperationException(String.Format("Expected value {0}, but got {1}", expected, current)));
        }
        
        protected void FinishWithException(Exception ex)
        {
            _exception = ex;
            Finish();
        }

        /// <summary>
        /// Must run at most once, since _onFinish is null afterwards. Clearing it before invoking
        /// means a handler that subscribes during the call runs at once.
        /// </summary>
        protected void Finish()
        {
            _isFinished = true;
            Action onFinish = _onFinish;
            _onFinish = null;
            onFinish();            
        }
    }
}
